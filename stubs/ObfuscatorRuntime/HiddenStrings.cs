// Stand-in for the obfuscator's runtime. The project's own code hides some of its strings
// behind these lookups; they are not decoded here. Each lookup answers an opaque token built
// from its own class name and argument, so a name written and read through the same lookup
// still matches. The module-init hook does nothing.
namespace ObfuscatorRuntime
{
    internal static class HiddenString
    {
        internal static string Token(string lookup, object argument)
        {
            return lookup + "_" + argument;
        }
    }
}

namespace TWL4qSa9t8FWMgik5O
{
    public static class EvRaOZ7YjfH6g9QeA9
    {
        public static string mguOeX6KWt(int n) => ObfuscatorRuntime.HiddenString.Token(nameof(EvRaOZ7YjfH6g9QeA9), n);
    }
}

namespace IK8ViYLTQMXu5ClR4B
{
    public static class jrwAxApI76g0iRKvjU
    {
        public static void zOkOZrpzfJcbm()
        {
        }
    }
}

namespace TalbeRia.Core
{
    public static class CoreSettings
    {
        public static string TqY6QFTyYc(int n) => ObfuscatorRuntime.HiddenString.Token(nameof(CoreSettings), n);
    }
}

namespace aSk9JYOEh7EBOpRJoG
{
    public static class F8j8QoenZtCxSadyhy
    {
        public static string GYowO7y3cY(int n) => ObfuscatorRuntime.HiddenString.Token(nameof(F8j8QoenZtCxSadyhy), n);
    }
}

namespace Opk6T1qnFNV4GxHmv3
{
    public static class Qm19YHbJZEuyMCJYE3
    {
        public static string qxquqZ72xk(int n) => ObfuscatorRuntime.HiddenString.Token(nameof(Qm19YHbJZEuyMCJYE3), n);
    }
}

namespace TalbeRia.App
{
    public static class Localization
    {
        public static string Get(int n) => ObfuscatorRuntime.HiddenString.Token(nameof(Localization), n);
    }
}

namespace TalbeRia.Shared
{
    /// <summary>The hidden constants of the library service: each one is an opaque token.</summary>
    public static class Cdy
    {
        public static readonly string B21ef = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(B21ef));
        public static readonly string F193c = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(F193c));
        public static readonly string G6c95 = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(G6c95));
        public static readonly string Gfde = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(Gfde));
        public static readonly string H57ce = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(H57ce));
        public static readonly string I8199 = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(I8199));
        public static readonly string K3d87 = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(K3d87));
        public static readonly string L490e = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(L490e));
        public static readonly string P53ec = ObfuscatorRuntime.HiddenString.Token(nameof(Cdy), nameof(P53ec));
    }
}

namespace TalbeRia
{
    /// <summary>
    /// The hidden string extension the library service calls on the Cdy constants; it answers an
    /// opaque token. It sits in the root namespace, which every TalbeRia namespace sees.
    /// </summary>
    public static class HiddenStringExtensions
    {
        public static string T7a(this string value, string argument1, string argument2) => ObfuscatorRuntime.HiddenString.Token(nameof(T7a), value + argument1 + argument2);
    }
}
