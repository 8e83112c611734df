// ReSharper disable InconsistentNaming

namespace NorvoFen.RuntimeBusinessLogic.Annotations
{
	/// <summary>
	/// Indicates that the value of marked element could be <c>null</c> sometimes,
	/// so the check for <c>null</c> is necessary before its usage
	/// </summary>
	/// <example><code>
	/// [CanBeNull] public object Test() { return null; }
	/// public void UseTest() {
	///   var p = Test();
	///   var s = p.ToString(); // Warning: Possible 'System.NullReferenceException'
	/// }
	/// </code></example>
	[System.AttributeUsageAttribute( System.AttributeTargets.Method
		| System.AttributeTargets.Property
		| System.AttributeTargets.Field
		| System.AttributeTargets.Parameter
		| System.AttributeTargets.Delegate ,
		AllowMultiple = false,
		Inherited = true )]
	public sealed class CanBeNullAttribute : System.Attribute { }

	/// <summary>
	/// Indicates that the value of marked element could never be <c>null</c>
	/// </summary>
	/// <example><code>
	/// [NotNull] public object Foo() {
	///   return null; // Warning: Possible 'null' assignment
	/// }
	/// </code></example>
	[System.AttributeUsageAttribute( System.AttributeTargets.Method
		| System.AttributeTargets.Property
		| System.AttributeTargets.Field
		| System.AttributeTargets.Parameter
		| System.AttributeTargets.Delegate ,
		AllowMultiple = false,
		Inherited = true )]
	public sealed class NotNullAttribute : System.Attribute { }

	/// <summary>
	/// Indicates that a method is a string format method
	/// </summary>
	[System.AttributeUsageAttribute( System.AttributeTargets.Constructor
		| System.AttributeTargets.Method ,
		AllowMultiple = false,
		Inherited = true )]
	public sealed class StringFormatMethodAttribute : System.Attribute
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="formatParameterName"></param>
		public StringFormatMethodAttribute( string formatParameterName )
		{
			// The value is kept as given; its "A[,B[:C...]]" format is not checked here.
			FormatParameterName = formatParameterName;
		}

		/// <summary>
		/// Name of string format parameter. Format string should be in format "A[,B[:C[,D[:E[:F]]]]]", where A, C and E is the format string parameter name,
		/// and B, D and F is the ordinal of arguments in array.
		/// </summary>
		public string FormatParameterName { get; private set; }
	}

	/// <summary>
	/// Indicates that the marked parameter is an invoker parameter
	/// </summary>
	/// <example><code>
	/// [NotifyPropertyChangedInvocator]
	/// public void NotifyChanged([InvokerParameterName] string propertyName) {}
	/// public string Name
	/// {
	///   get { return _name; }
	///   set { _name = value; NotifyChanged("Name"); }
	/// }
	/// </code></example>
	[System.AttributeUsageAttribute( System.AttributeTargets.Parameter,
		AllowMultiple = false,
		Inherited = true )]
	public sealed class InvokerParameterNameAttribute : System.Attribute { }

	/// <summary>
	/// Indicates that a method is a NotifyPropertyChanged invoker.
	/// </summary>
	/// <example><code>
	/// [NotifyPropertyChangedInvocator] public void NotifyChanged([InvokerParameterName] string propertyName) {}
	/// public string Name
	/// {
	///   get { return _name; }
	///   set { _name = value; NotifyChanged("Name"); }
	/// }
	/// </code></example>
	[System.AttributeUsageAttribute( System.AttributeTargets.Method,
		AllowMultiple = false,
		Inherited = true )]
	public sealed class NotifyPropertyChangedInvocatorAttribute : System.Attribute
	{
		/// <summary>
		/// Without a parameter name, the marked method is taken to be the invoker without naming a
		/// particular parameter.
		/// </summary>
		public NotifyPropertyChangedInvocatorAttribute() { }
		public NotifyPropertyChangedInvocatorAttribute(string parameterName)
		{
			ParameterName = parameterName;
		}
		public string ParameterName { get; private set; }
	}

	/// <summary>
	/// Describes dependency between method input and output
	/// </summary>
	/// <example>
	/// <para>Function Definition Table syntax:</para>
	/// <list type="table">
	///   <item>
	///     <description>FDT        ::= FDTRow [;FDTRow]*</description>
	///   </item>
	///   <item>
	///     <description>FDTRow   ::= Input =&gt; Output | Void</description>
	///   </item>
	///   <item>
	///     <description>Input    ::= ParameterName: Value [, Input]*</description>
	///   </item>
	///   <item>
	///     <description>Output ::= [ParameterName: Value]* {halt|stop|void|nothing|Value}</description>
	///   </item>
	///   <item>
	///     <description>Value    ::= true | false | null | notnull | canbenull</description>
	///   </item>
	/// </list>
	/// If method has single input parameter, it's name could be omitted.<br/>
	/// Using <c>halt</c> (or <c>void</c>/<c>nothing</c>, which is the same)
	/// for method output means that the methos doesn't return normally.<br/>
	/// <c>canbenull</c> annotation is only applicable for output parameters.<br/>
	/// You can use multiple <c>[ContractAnnotation]</c> for each FDT row, or use single attribute with rows separated by semicolon.<br/>
	/// </example>
	/// <example><code>
	/// [ContractAnnotation("=> halt")]
	/// public void TerminationMethod()
	/// [ContractAnnotation("halt &lt;= condition: false")]
	/// public void Assert(bool condition, string text) // regular assertion method
	/// [ContractAnnotation("s:null => true")]
	/// public bool IsNullOrEmpty(string s) // string.IsNullOrEmpty()
	/// [ContractAnnotation("input: null => true")]
	/// public bool IsNullOrEmpty(string input) // string.IsNullOrEmpty()
	/// [ContractAnnotation("null => null; notnull => notnull")]
	/// public object Transform(object data) // object data transformation
	/// [ContractAnnotation("s:null=>false; =>true,result:notnull; =>false, result:null")]
	/// public bool TryParse(string s, out Person result)
	/// </code></example>
	[System.AttributeUsageAttribute( System.AttributeTargets.Method,
		AllowMultiple = true,
		Inherited = true )]
	public sealed class ContractAnnotationAttribute : System.Attribute
	{
		/// <summary>
		/// This overload leaves ForceFullStates false.
		/// </summary>
		public ContractAnnotationAttribute([NotNull] string contract)
			: this(contract, false)
		{}
		public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
		{
			// The contract string is stored unparsed; a malformed contract is not detected here.
			Contract = contract;
			ForceFullStates = forceFullStates;
		}
		/// <summary>Possible values are where 'states' is a semicolon-separated list of comma-separated 'state:value' tokens</summary>
		public string Contract { get; private set; }
		public bool ForceFullStates { get; private set; }
	}

	/// <summary>
	///  Indicates that the marked symbol should be localized or not
	///  </summary>
	/// <example><code>
	/// [LocalizationRequiredAttribute]
	/// public class Foo {
	///   private string str = "my string"; // Warning: Localizable string
	/// }
	/// </code></example>
	[System.AttributeUsage(System.AttributeTargets.All,
		AllowMultiple = false,
		Inherited = true)]
	public sealed class LocalizationRequiredAttribute : System.Attribute
	{
			/// <summary>
			/// The parameterless form means the marked symbol requires localization.
			/// </summary>
			public LocalizationRequiredAttribute() : this(true)
			{}
			public LocalizationRequiredAttribute(bool required)
		{
			Required = required;
		}
		public bool Required { get; private set; }
	}

	/// <summary>
	/// Indicates that the marked type is custom equality operator.
	/// It is used in conjunction with <see cref="CannotApplyEqualityOperatorAttribute"/>.
	/// </summary>
	/// <example><code>
	/// [CustomEqualityOperator]
	/// public static bool operator ==(Weird left, Weird right)
	/// {
	///   return StringComparer.OrdinalIgnoreCase.Equals(left, right);
	/// }
	/// </code></example>
	[System.AttributeUsage(System.AttributeTargets.Class
		| System.AttributeTargets.Struct
		| System.AttributeTargets.Interface,
		AllowMultiple = false,
		Inherited = true)]
	public sealed class CannotApplyEqualityOperatorAttribute : System.Attribute
	{ }

	/// <summary>
	/// Indicates that the marked class has base classes, which are shoul not be neglected
	/// </summary>
	/// <example>In an abstract color unit the <c>System.Drawing.Color.Empty</c> field might not act as one may expect.</example>
	[System.AttributeUsageAttribute( System.AttributeTargets.Class,
		AllowMultiple = true,
		Inherited = true )]
	[BaseTypeRequired(typeof( System.Attribute ))]
	public sealed class BaseTypeRequiredAttribute : System.Attribute
	{

		public BaseTypeRequiredAttribute([NotNull] System.Type baseType)
		{
			BaseType = baseType;
		}
		[NotNull] public System.Type BaseType { get; private set; }
	}

	/// <summary>
	/// Indicates that the marked symbol is used implicitly (e.g. via reflection, in external library),
	/// so the symbol should not be marked as unused or be removed
	/// </summary>
	/// <example><code>
	/// [UsedImplicititly]
	/// public class SomeCachingUnit
	/// {
	///  // ...
	/// }
	/// </code></example>
	[System.AttributeUsageAttribute( System.AttributeTargets.All,
		AllowMultiple = false,
		Inherited = true )]
	public sealed class UsedImplicitlyAttribute : System.Attribute
	{
		/// <summary>
		/// The parameterless and single-flag overloads fill the missing flags with their Default
		/// values.
		/// </summary>
		public UsedImplicitlyAttribute()
			: this( ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default )
		{}
		public UsedImplicitlyAttribute( ImplicitUseKindFlags useKindFlags )
			: this( useKindFlags, ImplicitUseTargetFlags.Default )
		{}
		public UsedImplicitlyAttribute( ImplicitUseTargetFlags targetFlags )
			: this( ImplicitUseKindFlags.Default, targetFlags )
		{}
		public UsedImplicitlyAttribute( ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags )
		{
			UseKindFlags = useKindFlags;
			TargetFlags = targetFlags;
		}
		public ImplicitUseKindFlags UseKindFlags { get; private set; }
		public ImplicitUseTargetFlags TargetFlags { get; private set; }
	}
}
