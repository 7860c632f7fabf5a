/*
 * Turns metadata tokens into runtime type and field handles, resolving each token against the
 * first module of the assembly that holds this class, whose handle is read once into a shared
 * static field.
 */
using System;
using System.Reflection.Emit;
using System.Reflection;

namespace App.Metadata {
    internal class MetadataHandleResolver {
        internal static System.ModuleHandle OwnerModuleHandle = typeof(MetadataHandleResolver).Assembly.GetModules()[0].ModuleHandle;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.RuntimeTypeHandle GetTypeHandle(int token) {
            // A token not defined in that module makes the runtime lookup throw instead of
            // returning an empty handle.
            return OwnerModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.RuntimeFieldHandle GetFieldHandle(int token) {
            return OwnerModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MetadataHandleResolver() {
        }
    }
}
