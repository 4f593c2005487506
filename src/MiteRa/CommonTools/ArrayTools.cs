/*
 * Shuffles an array or list in place with a Fisher–Yates pass, using Unity's random generator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace MiteRa.CommonTools {
	public class ArrayTools {
	
		public static void Shuffle<T>(T[] array) {
	        int n = array.Length;
	        while (n > 1) 
	        {
	            n--;
	            // The int overload of Range excludes its upper bound, so k runs from 0 to n and an
	            // element may stay where it is.
	            int k = UnityEngine.Random.Range(0,n+1);
	            T value = array[k];
	            array[k] = array[n];
	            array[n] = value;
	        }
	    }

        public static void Shuffle<T>(IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
	            int k = UnityEngine.Random.Range(0,n+1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
	}
}
