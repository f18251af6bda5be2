/*
 * BindDelegates resolves a type from its type-definition row in the module the static constructor
 * stores. It then fills each public static field of that type with a delegate of the same type,
 * bound to a resolved method.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Ameba.DelegateBinding
{
	internal class DelegateBinder
	{
		internal static  global::System.Reflection.Module TargetModule;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BindDelegates(int typemdt){
			Type type = TargetModule.ResolveType(0x02000000 + typemdt);
			foreach(FieldInfo fieldInfo in type.GetFields())
			{
			  // A field token 0x04000005 plus 0x06000000 gives 0x0A000005, a member-reference
			  // token for the field's row.
			  MethodInfo m=(MethodInfo)TargetModule.ResolveMethod( fieldInfo.MetadataToken + 0x06000000);
			  fieldInfo.SetValue(null,global::System.Delegate.CreateDelegate(type,m));
			}
		}

		internal delegate void ObjectCallback(object o);


		[MethodImpl(MethodImplOptions.NoInlining)]
		public DelegateBinder()
		{
			Initialization.Initializer.Prepare();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DelegateBinder()
		{
			Initialization.Initializer.Prepare();
			TargetModule = typeof(DelegateBinder).Assembly.ManifestModule;
		}
	}
}
