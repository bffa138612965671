/*
 * Plays a clip on a new GameObject named after the clip, so it keeps playing when scenes change.
 * The object is destroyed one second after one clip length, whether or not _loop is set.
 */
using UnityEngine;

public class SoundPlayer 
{

    public static AudioSource playSound(AudioClip _clip, bool _loop = false, float volume = 1, float pitch = 1)
    {
        var _gameobject = new GameObject(_clip.name);
        GameObject.DontDestroyOnLoad(_gameobject);
        var _source = _gameobject.AddComponent<AudioSource>();
        _source.clip = _clip;

        _source.volume = volume;
        _source.loop = _loop;
        _source.pitch = pitch;

        _source.Play();
        GameObject.Destroy(_gameobject, _clip.length + 1);

        return _source;
    }
}
