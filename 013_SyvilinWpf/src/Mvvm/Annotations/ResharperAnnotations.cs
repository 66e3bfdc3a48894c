using System;

namespace Syvilin.Wpf.Mvvm.Annotations
{
    /// <summary>
    /// Indicates that the value of the marked element could be <c>null</c> sometimes,
    /// so check for <c>null</c> is necessary before its usage.
    /// </summary>
    [AttributeUsage(
      AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class CanBeNullAttribute : Attribute { }

    /// <summary>
    /// Indicates that the value of the marked element could never be <c>null</c>.
    /// </summary>
    [AttributeUsage(
      AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute { }

    /// <summary>
    /// Indicates that the marked method builds string by format pattern and (optional) arguments.
    /// Parameter, which contains format string, should be given in constructor.
    /// The format string should be in <see cref="String.Format" />-like form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <param name="formatParameterName">
        /// Specifies which parameter of an annotated method should be treated as format string.
        /// </param>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Fixed after construction, since only the constructor assigns it.
        /// </summary>
        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Has no members. Its meaning lies entirely in where it is applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
        public InvokerParameterNameAttribute() { }
    }

    /// <summary>
    /// Applied in this library to SetProperty, SetPropertyAndValidate and RefreshPropertyChanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        /// <summary>
        /// With this constructor, ParameterName stays null.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute() { }
        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }

    /// <summary>
    /// Describes dependency between method input and output.
    /// </summary>
    ///
    /// <syntax>
    /// <p>Function Definition Table syntax:</p>
    /// <list>
    /// <item>FDT      ::= FDTRow [;FDTRow]*</item>
    /// <item>FDTRow   ::= Input =&gt; Output | Output &lt;= Input</item>
    /// <item>Input    ::= ParameterName: Value [, Input]*</item>
    /// <item>Output   ::= [ParameterName: Value]* {halt|stop|void|nothing|Value}</item>
    /// <item>Value    ::= true | false | null | notnull | canbenull</item>
    /// </list>
    /// If the method has single input parameter, it's name could be omitted. <br/>
    /// Using <c>halt</c> (or <c>void</c>/<c>nothing</c>, which is the same) for method output
    /// means that the method doesn't return normally.<br/>
    /// <c>canbenull</c> annotation is only applicable for output parameters.<br/>
    /// You can use multiple <c>[ContractAnnotation]</c> for each FDT row, or use single attribute
    /// with rows separated by semicolon. There is no notion of order rows, all rows are checked
    /// for applicability and applied per each program state tracked by R# analysis.<br/>
    /// </syntax>
    ///
    /// <examples><list>
    /// <item><code>
    /// [ContractAnnotation("=&gt; halt")]
    /// public void TerminationMethod()
    /// </code><description>Method that provokes application termination.</description></item>
    /// <item><code>
    /// [ContractAnnotation("halt &lt;= condition: false")]
    /// public void Assert(bool condition, string text) // regular assertion method
    /// </code><description> If <c>condition</c> is <c>false</c>, application is potentially terminated.</description></item>
    /// <item><code>
    /// [ContractAnnotation("s:null =&gt; true")]
    /// public bool IsNullOrEmpty(string s) // string.IsNullOrEmpty()
    /// </code><description>Method returns <c>true</c> if parameter <c>s</c> is <c>null</c>.</description></item>
    /// <item><code>
    /// [ContractAnnotation("null &lt;= param:null")] // reverse condition syntax
    /// public string GetName(string param)
    /// </code><description>If property 'param' is <c>null</c>, method cannot be <c>null</c>. Speaking in C#, method
    /// has notnull pattern for <c>param</c>.</description></item>
    /// <item><code>
    /// [ContractAnnotation("s:null =&gt; null; =&gt; notnull")]
    /// public string Foo(string s) // string.Intern()/Marshal.PtrToStringAnsi()/Type.GetTypeFromCLSID() etc.
    /// </code><description>If method parameter <c>s</c> is <c>null</c>, the method returns <c>null</c>,
    /// otherwise when <c>s</c> is non-null, so is the return value.</description></item>
    /// <item><code>
    /// [ContractAnnotation("b:true=&gt;true;b:false=&gt;null")] // reverse condition syntax
    /// public bool? TryParseInteger(string s, out int result)
    /// // int?.TryParse(), int.TryParse(), NameValueCollection.Get() etc.
    /// </code><description>Marked method has notnull if first parameter is <c>true</c> and canbenull pattern otherwise.</description></item>
    /// <item><code>
    /// [ContractAnnotation("halt &lt;= condition: false")]
    /// public void Assert(bool condition) // same as if ConditionalAttribute were applied
    /// // to the method with <c>condition</c> parameter applied with [IsNot(null)]
    /// </code><description>If method has single input parameter, it could be omitted.</description></item>
    /// <item><code>
    /// [ContractAnnotation(" =&gt; void")]
    /// public static void ThrowException()
    /// </code><description>Method that never returns, probably throws some exception</description></item>
    /// </list></examples>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContractAnnotationAttribute : Attribute
    {
        /// <summary>
        /// Same as passing forceFullStates as false.
        /// </summary>
        public ContractAnnotationAttribute([NotNull] string contract)
          : this(contract, false)
        {
        }
        /// <summary>
        /// The contract text is stored unparsed. Its syntax is not checked here.
        /// </summary>
        public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
        {
            Contract = contract;
            ForceFullStates = forceFullStates;
        }

        public string Contract { get; private set; }
        /// <summary>
        /// Get-only, so it is set only in the constructor. Contract instead has a private setter.
        /// </summary>
        public bool ForceFullStates { get; }
    }

    /// <summary>
    /// Indicates whether the marked element should be localized.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// The parameterless form means Required is true.
        /// </summary>
        public LocalizationRequiredAttribute()
          : this(true)
        {
        }
        public LocalizationRequiredAttribute(bool required)
        {
            Required = required;
        }

        public bool Required { get; private set; }
    }

    /// <summary>
    /// Indicates that the value of the marked type (or its derivatives)
    /// cannot be compared using '==' or '!=' operators and <c>Equals()</c>
    /// should be used instead. However, using '==' or '!=' for comparison
    /// with <c>null</c> is always permitted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

    /// <summary>
    /// When applied to a target attribute, specifies a requirement for any type marked
    /// with the target attribute to implement or inherit specific type or types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// BaseTypeRequired is applied to itself with typeof(Attribute), so types marked with it
        /// are expected to be attributes.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            BaseType = baseType;
        }

        [NotNull] public Type BaseType { get; private set; }
    }

    /// <summary>
    /// Indicates that the marked symbol is used implicitly (e.g. via reflection, in external library),
    /// so this symbol will not be marked as unused (as well as by other usage inspections).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
        /// <summary>
        /// Each shorter constructor chains to the four-argument form, using Default for any flags
        /// not given.
        /// </summary>
        public UsedImplicitlyAttribute()
          : this(ImplicitUseKinds.Default, ImplicitUseTargets.Default)
        { }

        public UsedImplicitlyAttribute(ImplicitUseKinds useKindFlags)
          : this(useKindFlags, ImplicitUseTargets.Default)
        { }

        public UsedImplicitlyAttribute(ImplicitUseTargets targetFlags)
          : this(ImplicitUseKinds.Default, targetFlags)
        { }

        public UsedImplicitlyAttribute(ImplicitUseKinds useKindFlags, ImplicitUseTargets targetFlags)
        {
            UseKindFlags = useKindFlags;
            TargetFlags = targetFlags;
        }

        /// <summary>
        /// Private setters mean the flags are set only through the constructors.
        /// </summary>
        public ImplicitUseKinds UseKindFlags { get; private set; }
        public ImplicitUseTargets TargetFlags { get; private set; }
    }
}
