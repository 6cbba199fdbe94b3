/*
 * Returns the compile-time type argument T, not the runtime type of the object passed.
 */
using System;

public static class MyExtensionMethods
{
	public static System.Type GetRealType<T>(this T source)
	{
		return typeof(T);
	}
}
