/*
 * Loads existing data once in the constructor. The single test builds a tree from that data and
 * checks that the tree holds a child node called General.
 */
using System;
using csUnit;

namespace DalvaTorUnitTest
{
	/// <summary>
	/// Summary description for FieldTest.
	/// </summary>
	public class FieldTest
	{
		private DalvaTor.DalvaTorData dalvaTorData;

		public FieldTest()
		{
			dalvaTorData= new DalvaTor.DalvaTorData();
			dalvaTorData.LoadExistPeData();
		}

		[csUnit.Test]
		public void testContainChildNode()
		{
			DalvaTor.DalvaTorTreeNode treeNode = new DalvaTor.DalvaTorTreeNode("");
			treeNode.LoadTreeFromXml(dalvaTorData,null);
			csUnit.Assert.Equals(treeNode.ContainChildNode("General"), true);
		}
	}
}
