using System;
using SignsOfLife.Entities;

namespace SignsOfLife.Annotations {
	/// <summary>
	/// Razor section attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
	sealed class RazorSectionAttribute:Attribute { }

	/// <summary>
	/// Indicates how method, constructor invocation or property access
	/// over collection type affects content of collection.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
	sealed class CollectionAccessAttribute:Attribute {
		/// <param name="collectionAccessType">
		/// <see cref="CollectionAccessType"/>
		/// </param>
		public CollectionAccessAttribute(CollectionAccessType collectionAccessType) {
			CollectionAccessType = collectionAccessType;
		}

		/// <summary>
		/// Private setter: the value is fixed once the attribute is constructed, and attribute
		/// arguments must be compile-time constants such as an enum member.
		/// </summary>
		public CollectionAccessType CollectionAccessType { get; private set; }
	}

	/// <summary>
	/// Method purpose is an assertion checking for parameter values.
	///
	/// Information provided with this attribute may be used by testing frameworks (NUnit, MSTest).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	sealed class AssertionMethodAttribute:Attribute { }

	/// <summary>
	/// Which condition of parameter causes assertion on annotated method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	sealed class AssertionConditionAttribute:Attribute {
		/// <param name="conditionType">
		/// <see cref="AssertionConditionType"/>
		/// </param>
		public AssertionConditionAttribute(AssertionConditionType conditionType) {
			ConditionType = conditionType;
		}

		/// <summary>
		/// Like CollectionAccessType, set only through the constructor.
		/// </summary>
		public AssertionConditionType ConditionType { get; private set; }
	}

	/// <summary>
	/// Method purpose is to terminate process flow with throwing exception of set type 'Type'
	///
	/// Use as obsolete attribute, use 'ContractAnnotation('=> halt')' instead
	///
	/// Information provided with this attribute may be used by testing framework.
	/// </summary>
	[Obsolete("Use [ContractAnnotation('=> halt')] instead")]
	[AttributeUsage(AttributeTargets.Method)]
	sealed class TerminatesProgramAttribute:Attribute { }

	/// <summary>
	/// LINQ query tunnel allows to 'turn back' IQueryable into it's source, handling it with coding tools (e.g. ReSharper code inspections)
	/// as it usually done in plain LINQ to Objects scenario.
	/// 
	/// Annotated method should be the only method in evaluation chain, e.g. regular LINQ extension for IQueryable like Queryable.Select(...) should
	/// not be annotated.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	sealed class LinqTunnelAttribute:Attribute { }

	/// <summary>
	/// Indicates that the marked parameter is not enumerated.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	sealed class NoEnumerationAttribute:Attribute { }

	/// <summary>
	/// Indicates that the marked parameter is regular expression pattern.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	sealed class RegexPatternAttribute:Attribute { }

	/// <summary>
	/// Indicates that marked class is System.Windows.Controls.ItemsControl (or descendant)
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	sealed class XamlItemsControlAttribute:Attribute { }

	/// <summary>
	/// Indicates that marked property is System.Windows.Controls.ItemsControl.ItemsSource
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	sealed class XamlItemBindingOfItemsControlAttribute:Attribute { }

	/// <summary>
	/// AllowMultiple lets one class carry several of these, each pairing one tag name with one
	/// control type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	sealed class AspChildControlTypeAttribute:Attribute {
		/// <summary>
		/// With no access modifier these classes are internal, so only this assembly can apply
		/// them.
		/// </summary>
		public AspChildControlTypeAttribute(string tagName, Type controlType) {
			TagName = tagName;
			ControlType = controlType;
		}

		public string TagName { get; private set; }
		public Type ControlType { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	sealed class AspDataFieldAttribute:Attribute { }

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	sealed class AspDataFieldsAttribute:Attribute { }

	[AttributeUsage(AttributeTargets.Property)]
	sealed class AspMethodPropertyAttribute:Attribute { }

	/// <summary>
	/// AllowMultiple lets a class list several required attributes, one name per instance.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	sealed class AspRequiredAttributeAttribute:Attribute {
		public AspRequiredAttributeAttribute([NotNull] string attribute) {
			Attribute = attribute;
		}
		/// <summary>
		/// The constructor stores the argument as given, so the NotNull mark does not reject a null
		/// at run time.
		/// </summary>
		[NotNull] public string Attribute { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	sealed class AspTypePropertyAttribute:Attribute {
		public AspTypePropertyAttribute(bool createConstructorReferences) {
			CreateConstructorReferences = createConstructorReferences;
		}

		/// <summary>
		/// Fixed at construction; the flag is read back as given.
		/// </summary>
		public bool CreateConstructorReferences { get; private set; }
	}

	/// <summary>
	/// Applied to the assembly and repeatable, so each imported namespace takes its own instance.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	sealed class RazorImportNamespaceAttribute:Attribute {
		public RazorImportNamespaceAttribute(string name) {
			Name = name;
		}
		public string Name { get; private set; }
	}

	/// <summary>
	/// Also assembly-level and repeatable; each instance records one type name and one field name
	/// as plain strings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	sealed class RazorInjectionAttribute:Attribute {
		public RazorInjectionAttribute(string type, string fieldName) {
			Type = type;
			FieldName = fieldName;
		}
		public string Type { get; private set; }
		public string FieldName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	sealed class RazorHelperCommonAttribute:Attribute { }

	[AttributeUsage(AttributeTargets.Property)]
	sealed class RazorLayoutAttribute:Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	sealed class RazorWriteLiteralMethodAttribute:Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	sealed class RazorWriteMethodAttribute:Attribute { }

	[AttributeUsage(AttributeTargets.Parameter)]
	sealed class RazorWriteMethodParameterAttribute:Attribute { }

	/// <summary>
	/// Targets every declaration kind. The class name lacks the Attribute suffix, so it is written
	/// as [NoReorder] and nothing shorter.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	sealed class NoReorder:Attribute { }

	/// <summary>
	/// Marks a method as string.Format-like; formatParameterName names its format string.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
	sealed class StringFormatMethodAttribute:Attribute {
		public StringFormatMethodAttribute(string formatParameterName) {
			FormatParameterName = formatParameterName;
		}

		public string FormatParameterName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
	sealed class NotNullAttribute:Attribute { }
}
