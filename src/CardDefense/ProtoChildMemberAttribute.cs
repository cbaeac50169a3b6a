/*
 * Marks a class or struct with one integer Number. Because it is Inherited, a subclass without its
 * own attribute reports its base's number.
 */
using System;
namespace CardDefense
{
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public class ProtoChildMemberAttribute: Attribute
    {
        public int Number;
        public ProtoChildMemberAttribute(int number)
        {
            Number = number;
        }
    }
}
