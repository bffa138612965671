/*
 * Drives one blop piece: plays its spawn, stay and friend animations through an Animator on a
 * child transform, moves it, and applies its skin, color and size. A move goes either toward a
 * cell or onto another blop. Movement runs as the Move coroutine, and the static moved counter
 * tracks how many blops are moving. That counter rises in StartMove and falls on every exit of
 * Move. Reaching another blop merges into it: the target gets a new id from Floor's cell status,
 * the turn earns points, and this blop is destroyed. InitBlop must run before the animation
 * methods, since it fetches the Animator they use.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

public class Blop : MonoBehaviour {

    public Transform blopTransform;
    public Renderer blopRenderer;
    Animator blopAnimator;
    public Floor.BlopAnimation nowAnim;
    [HideInInspector]
    public Transform moveCell;
    [HideInInspector]
    public Blop moveBlop;
    [HideInInspector]
    public int checkSt = 0;
    [HideInInspector]
    public bool isMoved = false;
    [HideInInspector]
    public List<int> doubles = new List<int>();
    float moveSpeed = 10;
    float bodyAlpha = 1;
    bool escape = false;
    [HideInInspector]
    public int blopId;
    [HideInInspector]
    public Floor.BlopState blopState;
    [HideInInspector]
    public Vector3 blopScale = Vector3.one, blopInternalPos;

    public void InitBlop()
    {
        blopAnimator = blopTransform.GetComponent<Animator>();
        StartSpawnAnim();

        var blopInitClips = Floor.instance.blopInitSounds;
        var random = UnityEngine.Random.value;
        // Maps a random value in 0..1 to an index 0..Length-1 by rounding, so the first and last
        // clips come up half as often as the others. With three clips, 0.3 gives index 1. The
        // array needs at least one clip.
        var clip = blopInitClips[Mathf.RoundToInt(random * (blopInitClips.Length-1))];
        if(Floor.instance.SoundOn) SoundPlayer.playSound(clip, false, 0.3f, 1f);
    }

    public void StartSpawnAnim()
    {
        nowAnim = Floor.instance.SpawnAnimation;
        blopAnimator.Play(nowAnim.hash, -1, 0f);
    }

    public void StartStayAnim()
    {
        var stayAnim = Floor.instance.StayAnimations;
        var rnd = UnityEngine.Random.value;
        // Only about one time in five is a random stay animation picked, and that pick can still
        // be the first one; otherwise the first stay animation plays.
        if (rnd > 0.8f)
        {
            nowAnim = stayAnim[Mathf.RoundToInt(UnityEngine.Random.value * (stayAnim.Length-1))];
        }
        else
        {
            nowAnim = stayAnim[0];
        }
        blopAnimator.Play(nowAnim.hash, -1, 0f);
        if(nowAnim.sound != null && Floor.instance.SoundOn) SoundPlayer.playSound(nowAnim.sound, false, 0.3f, 1f);
        
    }

    public void StartFriendAnim(Floor.BlopAnimation friendAnim)
    {
        nowAnim = friendAnim;
        blopAnimator.Play(nowAnim.hash, -1, 0f);
    }

    public void StartMove()
    {
        Floor.instance.turnWasCorrect = true;
        // A blop that is already moving has its Move stopped and its count taken back first, so
        // moved counts each blop only once.
        if (isMoved)
        {
            StopCoroutine("Move");
            moved--;
        }
        moved++;
        isMoved = true;
        StartCoroutine("Move");
    }

    IEnumerator Move()
    {
        while (!escape)
        {
            if (moveCell != null)
            {
                var needPos =  moveCell.localPosition + Floor.instance.blopDefPos;
                var diffPos = needPos - transform.localPosition;
                var wayLen = diffPos.magnitude;
                // At speed 10 and 0.02 s per frame the step is 0.2 units. Once the rest of the way
                // is no longer than one step, the blop snaps to the target instead of
                // overshooting.
                var step = moveSpeed * Time.deltaTime;
                if(wayLen <= step)
                {
                    transform.localPosition = needPos;
                    moveCell = null;
                    moved--;
                    isMoved = false;
                    break;
                }
                transform.localPosition += diffPos.normalized * step;
                yield return 0;
            }
            else if(moveBlop != null)
            {
                var needPos = moveBlop.transform.localPosition;
                var diffPos = needPos - transform.localPosition;
                var wayLen = diffPos.magnitude;
                var step = moveSpeed * Time.deltaTime;
                if (wayLen <= step)
                {
                    var move_ind = Array.IndexOf(Floor.instance.blops, moveBlop);
                   var newId = Floor.instance.cells_status[move_ind];

                    // The score is two to the power newId+1; for newId 2 this adds 8 to
                    // turnScores.
                    var newScore = (int)Mathf.Pow(2,(newId + 1));

                    Floor.instance.setBlopID(moveBlop, newId);
                    Floor.instance.turnScores += newScore;
                    Floor.instance.turnBonus++;

                    var sounds = Floor.instance.blopDoubleSounds;
                    var random = UnityEngine.Random.value;
                    var clip = sounds[Mathf.RoundToInt(random * (sounds.Length-1))];
                    if(Floor.instance.SoundOn) SoundPlayer.playSound(clip, false, 0.3f, 1f);

                    moveBlop = null;
                    // Destroy takes effect at the end of the frame, so the lines after it still
                    // run and moved is still decremented.
                    Destroy(gameObject);

                    isMoved = false;

                    moved--;
                    break;
                }
                transform.localPosition += diffPos.normalized * step;
                yield return 0;
            }
            else
            {
                moved--;
                isMoved = false;
                break;
            }
        }
    }

    public static int moved = 0;


    public void BlopUpdate()
    {
        // Once the current state has played through at least once, a spawn, stay or friend
        // animation hands over to a new stay animation. Other types keep playing.
        if (blopAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
           
               if(nowAnim.type == Floor.BlopAnimationsType.Spawn)
               {
                   StartStayAnim();
               }
               else if(nowAnim.type == Floor.BlopAnimationsType.Stay)
               {
                   StartStayAnim();
               }
               else if(nowAnim.type == Floor.BlopAnimationsType.Friend)
               {
                   StartStayAnim();
               }
        }
    }

    public void initSkin(Material body_mat, Material eye_mat, Material sub_eye_mat)
    {
        bodyAlpha = body_mat.color.a;
        // Each blop gets its own copies of the materials, so setting the body color in setBlopID
        // changes only this blop.
        blopRenderer.materials = new Material[] { new Material(body_mat), new Material(eye_mat), new Material(sub_eye_mat) };
    }

    void OnDestroy()
    {
        // The material copies made in initSkin are not freed with the blop on their own, so they
        // are destroyed here.
        foreach (Material mat in blopRenderer.materials)
        {
            Destroy(mat);
        }
    }

    public void setBlopID(Floor.BlopState state, Vector3 scale, int blopId)
    {
        this.blopId = blopId;
        state.color.a = bodyAlpha;
        blopRenderer.materials[0].color = state.color;
        transform.localScale = blopScale = scale;
        var needPos = blopInternalPos;
        // Lowers the inner transform in step with the scale: for a scale y of 1.5 it sits 0.165
        // below blopInternalPos.
        needPos.y -= scale.y * 0.11f;
        blopTransform.localPosition = needPos;
        blopState = state;
    }
}
