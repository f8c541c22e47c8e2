// Stand-in for the csUnit test framework: only the two members that 004's FieldTest uses, so that test
// compiles in the suite's xunit project and runs from one xunit fact.
using System;

namespace csUnit
{
	/// <summary>
	/// Marks a test method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TestAttribute : Attribute
	{
	}

	public class Assert
	{
		/// <summary>
		/// Throws when the two values differ. Declared here so that the call does not bind to
		/// object.Equals, which would check nothing.
		/// </summary>
		public static new void Equals(object actual, object expected)
		{
			if (!object.Equals(actual, expected))
			{
				throw new Exception(string.Format("Assert.Equals failed: expected <{0}>, was <{1}>.", expected, actual));
			}
		}
	}
}
