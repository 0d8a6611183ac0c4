/*
 * Lists the public instance methods declared directly on a class given by name, leaving out
 * inherited ones. A null name returns null, and so does a name Type.GetType cannot resolve, which
 * also logs a warning.
 */
using UnityEngine;
using System.Reflection;
using System;

public class MethodUtil {
	//Return all available method from specified class
	public static MethodInfo[] GetObjectMethods(string selectedObjClass) {
		if (selectedObjClass == null) {
			return null;
		}
		MethodInfo[] methodInfoArray= null;
		if (Type.GetType(selectedObjClass)== null) {
			Debug.LogWarning("No class named("+ selectedObjClass+ ") !");
			return methodInfoArray;	
		}
		methodInfoArray = Type.GetType(selectedObjClass)
			.GetMethods(BindingFlags.Public | 
		            BindingFlags.Instance | 
		            BindingFlags.DeclaredOnly);
		
		return methodInfoArray;
	}
}
