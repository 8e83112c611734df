using System;

namespace SyvaZa.Runtime.Annotations {

  /// <summary>
  /// Determines the kinds of entities that the marked entity makes use of by being present in the code.
  /// </summary>
  /// 
  /// <remarks>
  /// If the value is unspecified, it is up to the consumer to decide what the default value would be. In most cases, the default is <see cref="F:SyvaZa.Runtime.Annotations.ImplicitUseKindFlags.Default" />.
  /// Usually, specifying the value <see cref="F:SyvaZa.Runtime.Annotations.ImplicitUseKindFlags.Default" /> is less expressive than not annotating at all.
  /// This is why this option is equivalent but not the same as no annotation.
  /// </remarks>
  [Flags]
  public enum ImplicitUseKindFlags {
    /// <summary>
    /// Combination of access, assignment and instantiation with fixed constructor signature.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    
    /// <summary>
    /// Indicates implicit access.
    /// </summary>
    Access = 1,
    /// <summary>
    /// Indicates implicit assignment to a member.
    /// </summary>
    Assign = 2,
    /// <summary>
    /// Indicates implicit instantiation with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>
    /// Indicates implicit instantiation without fixed constructor signature.
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8,
  }

  /// <summary>
  /// Specify what is considered used implicitly when marked with <see cref="T:SyvaZa.Runtime.Annotations.MeansImplicitUseAttribute" /> or <see cref="T:SyvaZa.Runtime.Annotations.UsedImplicitlyAttribute" />.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags {
    /// <summary>
    /// Entity marked with attribute is considered used.
    /// </summary>
    Default = Itself,
    
    /// <summary>
    /// Entity marked with attribute is considered used.
    /// </summary>
    Itself = 1,
    /// <summary>
    /// Members of entity marked with attribute are considered used.
    /// </summary>
    Members = 2,
    /// <summary>
    /// Entity marked with attribute and all its members considered used.
    /// </summary>
    WithMembers = Members | Itself,
  }
}
