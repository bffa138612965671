/*
 * Samples a quadratic B-spline through ControlPoints into Positions. CalculatePath builds a
 * clamped integer knot vector, then steps the curve parameter by 0.1 and evaluates each sample
 * with the recursive de Boor formula. The first and last control points are added at the ends.
 * Positions is rebuilt only when CalculatePath is called.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityObjectHelper {
	public class SmoothPath : MonoBehaviour {
		public Vector3[] ControlPoints;
		public Vector3[] Positions = new Vector3[0];
		
		private int[] nodeVector;
		private int degree = 2;
		
		private Vector3 DeBoor(int r, int i, float u)
		{
			if(r == 0){
				return ControlPoints[i];
			}
			
			// t is where u falls between two knots, and each level of recursion blends two
			// neighbouring points with it.
			float t = (u - nodeVector[i + r]) / (nodeVector[i + degree + 1] - nodeVector[i + r]);
			
			return (1f - t) * DeBoor(r - 1, i, u) + t * DeBoor(r - 1, i + 1, u);
		}
		/// <summary>
		/// With 4 control points the knots are 0,0,0,1,2,2,2: three zeros, then rising by one, then
		/// the last value repeated.
		/// </summary>
		private void CreateNodeVector()
		{
			int val = 0;
			for(int num = 0; num < degree + ControlPoints.Length + 1; num++){
				if(num > degree){
					if(num <= ControlPoints.Length){
						nodeVector[num] = ++val;
						
					}else{
						nodeVector[num] = val;
					}
				}else{
					nodeVector[num] = val;
				}
			}
		}
		public void CalculatePath()
		{
			Positions = new Vector3[0];
			if(ControlPoints.Length <= 0){
				return;
			}
			List<Vector3> tempList = new List<Vector3>();

			nodeVector = new int[ControlPoints.Length + 5];
			CreateNodeVector();
			
			Vector3 _pos = Vector3.zero;
			tempList.Add(ControlPoints[0]);
			// The upper bound is the last knot. With one control point it is 0, so the loop
			// doesn't run and Positions is two copies of that point.
			for(float i = 0f; i < (nodeVector[degree+ControlPoints.Length]); i += 0.1f){
				// The last j not above u wins, so j is the whole part of u, capped at the last
				// control index.
				for(int j = 0; j < ControlPoints.Length; j++){
					if(i >= j){
						_pos = DeBoor(degree, j, i);
					}
				}
				
				tempList.Add(_pos);
				
			}
			tempList.Add(ControlPoints[ControlPoints.Length-1]);
			Positions = tempList.ToArray();
				
		}
	}
}
