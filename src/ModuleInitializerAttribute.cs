namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// The attribute the C# compiler looks for to run a method when the module loads; .NET
	/// Framework 4.8 does not ship it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
