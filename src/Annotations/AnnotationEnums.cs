using System;

namespace SignsOfLife.Annotations {
    /// <summary>
    /// Values 0 to 3 are fixed; code that checks an assertion condition compares against these
    /// numbers, so new members must not shift them.
    /// </summary>
    internal enum AssertionConditionType {
        /// <summary>Marked parameter should be evaluated to true.</summary>
        IS_TRUE = 0,

        /// <summary>Marked parameter should be evaluated to false.</summary>
        IS_FALSE = 1,

        /// <summary>Marked parameter should be evaluated to null value.</summary>
        IS_NULL = 2,

        /// <summary>Marked parameter should be evaluated to not null value.</summary>
        IS_NOT_NULL = 3,
    }

    /// <summary>
    /// A flags enum, so values combine bitwise; UpdatedContent already includes the
    /// ModifyExistingContent bit (2 | 4 = 6).
    /// </summary>
    [Flags]
    internal enum CollectionAccessType {
        /// <summary>Method does not use or modify content of the collection.</summary>
        None = 0,

        /// <summary>Method only reads content of the collection but does not modify it.</summary>
        Read = 1,

        /// <summary>Method can change content of the collection but does not add new elements.</summary>
        ModifyExistingContent = 2,

        /// <summary>Method can add new elements to the collection.</summary>
        UpdatedContent = ModifyExistingContent | 4
    }

    [Flags]
    internal enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is Access | Assign | InstantiatedWithFixedConstructorSignature, which is 1 | 2 |
        /// 4 = 7; it leaves out InstantiatedNoFixedConstructorSignature (8).
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>
        /// Only entity marked with attribute considered used.
        /// </summary>
        Access = 1,
        /// <summary>
        /// Indicates implicit assignment to a member.
        /// </summary>
        Assign = 2,
        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>
        /// Indicates implicit instantiation of a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// Specify what is considered to be used implicitly.
    /// </summary>
    [Flags]
    internal enum ImplicitUseTargetFlags {
        /// <summary>
        /// Default is declared before Itself but still takes Itself's value, 1.
        /// </summary>
        Default = Itself,
        /// <summary>
        /// WithMembers is 1 | 2 = 3, so testing for Members alone also matches WithMembers.
        /// </summary>
        Itself = 1,
        /// <summary>
        /// Members of entity marked with attribute are considered used.
        /// </summary>
        Members = 2,
        /// <summary>
        /// Entity marked with attribute and all its members considered used.
        /// </summary>
        WithMembers = Itself | Members
    }
}
