using System;

namespace ValreTra.FarmManager.Properties
{
	/// <summary>
	/// Indicates that marked element should be localized or not.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class LocalizationRequiredAttribute : Attribute
	{
		/// <summary>
		/// Initializes new instance of LocalizationRequiredAttribute.
		/// </summary>
		public LocalizationRequiredAttribute() : this(true)
		{
		}

		/// <summary>
		/// Initializes new instance of LocalizationRequiredAttribute.
		/// </summary>
		/// <param name="required"><c>true</c> if element should be localized; otherwise, <c>false</c>.</param>
		public LocalizationRequiredAttribute(bool required)
		{
			// The setter is private, so the value is fixed at construction. The parameterless
			// constructor passes true.
			Required = required;
		}

		/// <summary>
		/// Gets a value indicating whether element should be localized.
		/// <value><c>true</c> if element should be localized; otherwise, <c>false</c>.</value>
		/// </summary>
		public bool Required { get; private set; }
	}
	
	/// <summary>
	/// Indicates that the value of marked element could be <c>null</c> sometimes,
	///  so the check for <c>null</c> is necessary before its usage
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class CanBeNullAttribute : Attribute { }
	
	/// <summary>
	/// Indicates that the marked method builds a string by a format pattern and (optional) arguments,
	/// according to the format string syntax of .NET.
	/// The name of the format parameter is passed to the attribute constructor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false)]
	public sealed class StringFormatMethodAttribute : Attribute
	{
		/// <summary>
		/// Initializes new instance of StringFormatMethodAttribute
		/// <param name="formatParameterName">Specify which parameter the method uses as format string</param>
		/// </summary>
		public StringFormatMethodAttribute(string formatParameterName) { FormatParameterName = formatParameterName; }

		/// <value>The name of format string parameter.</value>
		public string FormatParameterName { get; private set;}
	}
	
	/// <summary>
	/// Indicates that the value of marked element could never be <c>null</c>
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class NotNullAttribute : Attribute { }

	/// <summary>
	/// Indicates that a method does not make any observable state changes. The same as System.Diagnostics.Contracts.PureAttribute 
	/// </summary>
	/// <example><code>
	///	[Pure]
	///	private int Multiply(int x, int y) { return x * y; } 
	///	public void Foo() {
	///		const int a = 2, b = 2;
	///		Multiply(a, b); // Waring: Return value of pure method is not used
	///	}
	///	</code>
	/// </example>
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public sealed class PureAttribute : Attribute { }
	
	/// <summary>
	/// Marks a string parameter that must hold the name of one of the caller's parameters, so
	/// analysis can check it against the real names.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class InvokerParameterNameAttribute : Attribute { }
	
	/// <summary>
	/// Indicates that the value of the marked type (or its derivatives) cannot be compared using '==' or '!=' operators. There is exceptions to such use, but in general value should be compared using 'Equals' method instead.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct, AllowMultiple = false)]
	public sealed class CannotApplyEqualityOperatorAttribute : Attribute
	{ }

	/// <summary>
	/// When applied to a target attribute, specifies a requirement for any type which is marked with
	/// the target attribute to implement or inherit specific type or types.
	/// </summary>
	/// <example>
	/// <code>
	/// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
	/// public class ComponentAttribute : Attribute { } 
	/// 
	/// [Component] // ComponenAttribute requires implementing IComponent interface
	/// public class MyComponent : IComponent { }
	/// </code>
	/// </example>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	[BaseTypeRequired(typeof(Attribute))]
	public sealed class BaseTypeRequiredAttribute : Attribute
	{
		/// <summary>
		/// Initializes new instance of the BaseTypeRequiredAttribute class with specified base type.
		/// </summary>
		/// <param name="baseType">Base type the attributed class should be inherited from</param>
		public BaseTypeRequiredAttribute([NotNull] Type baseType)
		{
			// Nothing checks for null here. NotNull only informs analysis and is not enforced at
			// run time.
			BaseType = baseType;
		}

		/// <summary>
		/// Gets a base type the attributed class should be inherited from.
		/// </summary>
		[NotNull]
		public Type BaseType { get; private set; }
	}

	/// <summary>
	/// Marks a delegate or sequence parameter that is used only during the call and not kept
	/// afterwards.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
	public sealed class InstantHandleAttribute : Attribute { }

	/// <summary>
	/// The constructor ignores format. The argument still lands in the assembly metadata, where
	/// tools can read it. AllowMultiple lets one assembly list several patterns. The same holds for
	/// the five location-format attributes that follow.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
	{
		public AspMvcAreaMasterLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute 
	{
		public AspMvcAreaPartialViewLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute 
	{
		public AspMvcAreaViewLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class AspMvcMasterLocationFormatAttribute : Attribute 
	{
		public AspMvcMasterLocationFormatAttribute(string format) { }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute 
	{
		public AspMvcPartialViewLocationFormatAttribute(string format) { }
	}	
		
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class AspMvcViewLocationFormatAttribute : Attribute 
	{ 
		public AspMvcViewLocationFormatAttribute(string format) { }
	}
	
	/// <summary>
	/// Marks a parameter that holds the name of an MVC master page.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcMasterAttribute : Attribute { }
	
	/// <summary>
	/// Marks a parameter that holds an MVC model type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcModelTypeAttribute : Attribute { }
	
	/// <summary>
	/// Marks a method or parameter that names an MVC partial view.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
	public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute { }			
	
	/// <summary>
	/// On a class or method, suppresses analysis errors about views that cannot be found.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	public sealed class AspMvcSupressViewErrorAttribute : Attribute { }
	
	/// <summary>
	/// Marks a parameter that names an MVC display template.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcDisplayTemplateAttribute : Attribute { }
	
	/// <summary>
	/// Marks a parameter that names an MVC editor template.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcEditorTemplateAttribute : Attribute { }
	
	/// <summary>
	/// Marks a parameter that names an MVC template.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcTemplateAttribute : Attribute { }
	
	/// <summary>
	/// Marks a method or parameter that names an MVC view.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
	public sealed class AspMvcViewAttribute : PathReferenceAttribute { }
	
	/// <summary>
	/// Marks a parameter or property used as an MVC action selector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
	public sealed class AspMvcActionSelectorAttribute : Attribute { }

	/// <summary>
	/// Razor attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
	public sealed class RazorSectionAttribute : Attribute { }

	/// <summary>
	/// Marks an element that holds a path to a file or folder.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
	public class PathReferenceAttribute : Attribute { }

	/// <summary>
	/// Marks the method that raises PropertyChanged for the property it is given.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute { }
}
