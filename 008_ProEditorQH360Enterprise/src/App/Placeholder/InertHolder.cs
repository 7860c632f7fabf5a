/*
 * Provides a static method, an instance constructor and a static constructor whose bodies are all
 * empty, each marked NoInlining so that any call to them stays a real call rather than being
 * folded away by the JIT.
 */
using System;
using System.Windows;


namespace App.Placeholder {
    internal class InertHolder
    {
        private static Boolean ranOnce;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DoNothing()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public InertHolder()
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static InertHolder()
        {
        }
    }
}
