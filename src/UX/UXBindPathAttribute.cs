using System;

namespace ElvaTro.UX
{
    /// <summary>
    /// Names the element that UXUtils.Inject binds to the field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UXBindPathAttribute : Attribute
    {
        public string Path { get; }

        public UXBindPathAttribute(string path)
        {
            Path = path;
        }
    }
}
