/*
 * Declares attribute types for code analysis and ASP.NET MVC markers; none has behavior, they only
 * describe what they decorate. Most are empty markers, and those taking a string constructor
 * argument store it in a property that only the constructor sets. AttributeUsage limits each one
 * to parameters, methods or classes as listed.
 */
using System;
using JetBrains.Annotations;

namespace NorvoFen.LegacyRuntimeBase.Logging
{
	#region Code Analysis

	/// <summary>
	///   Indicates that the marked parameter should be evaluated on instant basis
	/// </summary>
	/// <example>
	///   A parameter <c>instant</c> should be checked instantly in the following method:
	///   <code>
	///   void Foo([InstantHandle] IEnumerable&lt;int&gt; instant, IEnumerable&lt;int&gt; lazy);
	///   </code>
	/// </example>
	[AttributeUsage (AttributeTargets.Parameter, Inherited = true)]
	public sealed class InstantHandleAttribute : Attribute
	{
	}

	#endregion

	/// <summary>
	/// Marks methods; Inherited = true makes the mark carry over to overriding methods.
	/// </summary>
	[AttributeUsage (AttributeTargets.Method, Inherited = true)]
	public sealed class PureAttribute : Attribute
	{
	}

	#region ASP.NET, ASP.NET MVC Attributes

	/// <summary>
	/// Marks a parameter as a path; it is unsealed and serves as the base of the area, partial view
	/// and view attributes, which inherit BasePath.
	/// </summary>
	[AttributeUsage (AttributeTargets.Parameter)]
	public class PathReferenceAttribute : Attribute
	{
		public PathReferenceAttribute ()
		{
		}

		/// <summary>
		/// [PathReference] here resolves to this same class, since types of the enclosing namespace
		/// are found before those brought in by using directives.
		/// </summary>
		[UsedImplicitly]
		public PathReferenceAttribute ([PathReference] string basePath)
		{
			BasePath = basePath;
		}

		[UsedImplicitly]
		public string BasePath { get; private set; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Parameter)]
	public sealed class AspMvcActionAttribute : Attribute
	{
		public AspMvcActionAttribute ()
		{
		}

		public AspMvcActionAttribute (string anonymousProperty)
		{
			AnonymousProperty = anonymousProperty;
		}

		[UsedImplicitly]
		public string AnonymousProperty { get; private set; }
	}

	/// <summary>
	/// Both constructors call the parameterless base constructor, so BasePath stays null for this
	/// attribute.
	/// </summary>
	[AttributeUsage (AttributeTargets.Parameter)]
	public sealed class AspMvcAreaAttribute : PathReferenceAttribute
	{
		[UsedImplicitly]
		public AspMvcAreaAttribute ()
		{
		}

		public AspMvcAreaAttribute (string anonymousProperty)
		{
			AnonymousProperty = anonymousProperty;
		}

		[UsedImplicitly]
		public string AnonymousProperty { get; private set; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Parameter)]
	public sealed class AspMvcControllerAttribute : Attribute
	{
		public AspMvcControllerAttribute ()
		{
		}

		public AspMvcControllerAttribute (string anonymousProperty)
		{
			AnonymousProperty = anonymousProperty;
		}

		[UsedImplicitly]
		public string AnonymousProperty { get; private set; }
	}

	[AttributeUsage (AttributeTargets.Parameter)]
	public sealed class AspMvcMasterAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Parameter)]
	public sealed class AspMvcModelTypeAttribute : Attribute
	{
	}

	/// <summary>
	/// Declares no constructor of its own, so only the parameterless one exists and BasePath is
	/// always null.
	/// </summary>
	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Parameter)]
	public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
	{
	}

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Method)]
	public sealed class AspMvcSupressViewErrorAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Parameter)]
	public sealed class AspMvcTemplateAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Parameter)]
	public sealed class AspMvcViewAttribute : PathReferenceAttribute
	{
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
	public sealed class RazorSectionAttribute : Attribute
	{
	}

	#endregion
}
