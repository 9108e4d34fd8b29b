/*
 * Decides whether a type or object implements an interface by comparing interface names rather
 * than types. Every overload funnels into the string overload, which asks FindInterfaces for the
 * interfaces whose full name matches, ignoring case.
 */
using System;
using System.Reflection;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Helpers for checking interface support by reflection.
	/// </summary>
	public class ReflectionUtilities
	{
		private static bool FilterEquality(Type typObject, object objCriteria)
		{
			// Compares full names from Type.ToString without regard to case; "system.idisposable"
			// matches System.IDisposable, but the bare name "IDisposable" does not.
			return typObject.ToString().ToUpper() == objCriteria.ToString().ToUpper();
		}

		// Checks if an object support an interface
		public static bool DoesObjectSupportInterface(object objObject, string strInterface)
		{
			// Unlike the Type overloads, which return false for a null type, a null object throws
			// here because GetType is called on it.
			return DoesTypeSupportInterface(objObject.GetType(), strInterface);
		}

		// Checks if a type support an interface
		public static bool DoesTypeSupportInterface(Type objType, Type typInterface)
		{
			string strInterface = typInterface.ToString();
			return DoesTypeSupportInterface(objType, strInterface);
		}

		// Checks if a type support an interface
		public static bool DoesTypeSupportInterface(Type objType, string strInterface)
		{
			bool bDoesSupport = false;

			if (objType != null)
			{
				//retrieve the interfaces of the type
				Type[] arrInterfaces = objType.FindInterfaces( new TypeFilter(FilterEquality), strInterface);
				bDoesSupport = arrInterfaces.Length >0;
			}

			return bDoesSupport;
		}
	}
}
