/*
 * Fills static delegate fields at run time from metadata tokens in this assembly's manifest
 * module.
 */
using System;
using System.Reflection;

namespace TalbeRia.Shared.Runtime {
    internal class DelegateProxyBinder {
        internal static Module ManifestModule;

        static DelegateProxyBinder() {
            IK8ViYLTQMXu5ClR4B.jrwAxApI76g0iRKvjU.zOkOZrpzfJcbm();
            ManifestModule = typeof(DelegateProxyBinder).Assembly.ManifestModule;
        }

        public DelegateProxyBinder() {
            IK8ViYLTQMXu5ClR4B.jrwAxApI76g0iRKvjU.zOkOZrpzfJcbm();
        }

        internal static void BindFields(int typemdt) {
            // typemdt is a row number in the TypeDef table. Adding the 0x02000000 table prefix
            // makes it a full type token.
            Type          declaringType = ManifestModule.ResolveType(0x02000000 + typemdt);
            FieldInfo[]   fieldArray    = declaringType.GetFields();
            MethodInfo    method;
            foreach (var f in fieldArray) {
                // Each field's own metadata token plus 0x06000000 is resolved as a method.
                // GetFields returns only public fields.
                method = (MethodInfo) ManifestModule.ResolveMethod(f.MetadataToken + 0x06000000);
                // A null target means the fields are set as statics. The delegate created is of
                // declaringType itself.
                f.SetValue(null, Delegate.CreateDelegate(declaringType, method));
            }
        }

        internal delegate void ProxyCallback(object o);
    }
}
