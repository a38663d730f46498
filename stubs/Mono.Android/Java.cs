// Stand-in for Mono.Android's Java bindings (Java.Lang, Java.IO, Java.Util): the few Java types the app touches.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Xamarin.Essentials")]
[assembly: InternalsVisibleTo("Xamarin.AndroidX.Core")]

namespace Java.Lang
{
    public class Object
    {
    }

    public class String : Object
    {
        readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() => value;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string name;
        Locale(string name) { this.name = name; }

        // Java's default locale follows the process's LANG: ja_JP.UTF-8 -> ja_JP; unset, C or POSIX -> en_US
        public static Locale Default
        {
            get
            {
                var lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.', '@')[0];
                return new Locale(lang == "" || lang == "C" || lang == "POSIX" ? "en_US" : lang);
            }
        }

        public override string ToString() => name;
    }

    public class BitSet : Java.Lang.Object
    {
        ulong bits;
        /// <summary>
        /// A single ulong holds the bits, so an index of 64 or more lands on index mod 64, where
        /// Java's BitSet grows to fit it.
        /// </summary>
        public void Set(int index) { bits |= 1UL << index; }
        public bool Get(int index) => (bits & (1UL << index)) != 0;
        public void Clear() { bits = 0; }
    }
}
