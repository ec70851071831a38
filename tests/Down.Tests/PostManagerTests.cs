/*
 * Checks that PostManager.Post creates a structure row under the given parent and stores the given
 * name, keyword and field values as XML content. The test runs twice, with parent flows of 3 and
 * 0, because the expected state of the new row depends on the flow.
 */
using System.Collections;
using System.Xml;
using GCMS.Classes;
using GCMS.Classes.DataEntity;
using Xunit;

namespace Down.Tests
{
	public class PostManagerTests
	{
		[Fact]
		public void PostStoresTheContentAndAStructureUnderTheParent()
		{
			// Fields of node type 8 become custom fields; the field of type 9 must not appear.
			CMS_Field.Table.Rows.Add(8, "wenti");
			CMS_Field.Table.Rows.Add(8, "daan");
			CMS_Field.Table.Rows.Add(9, "other");
			var model = new CMS_Content();
			model.Append();
			model.fdNodeTypeID = 8;
			int modelID = model.Update(true);
			foreach (int flow in new[] { 3, 0 })
			{
				var parent = new CMS_Struct();
				parent.Append();
				parent.fdContentID = modelID;
				parent.fdPath = "0_4_";
				parent.fdFlowID = flow;
				int parentID = parent.Update(true);
				PostManager.Post(new Hashtable { { "wenti", "问题" } }, parentID, "标题", "关键字");

				// Assumes the new structure gets the next id, parentID + 1, and a path of the
				// parent's path plus that id: for id 7 that is 0_4_7_.
				var created = new CMS_Struct(parentID + 1);
				Assert.Equal(parentID, created.fdParentID);
				Assert.Equal("0_4_" + (parentID + 1) + "_", created.fdPath);
				Assert.Equal(flow != 0 ? (int)ContentState.Published : (int)ContentState.Created, created.fdState);
				var content = new CMS_Content(created.fdContentID);
				Assert.Equal("标题", content.fdName);
				Assert.Equal("关键字", content.fdKeyword);
				var doc = new XmlDocument();
				doc.LoadXml(content.fdContent);
				Assert.Equal("标题", doc.SelectSingleNode("/node/systemFields/name").InnerText);
				Assert.Equal("关键字", doc.SelectSingleNode("/node/systemFields/keyword").InnerText);
				Assert.Equal("问题", doc.SelectSingleNode("/node/customFields/wenti").InnerText);
				Assert.Equal("", doc.SelectSingleNode("/node/customFields/daan").InnerText);
				Assert.Null(doc.SelectSingleNode("/node/customFields/other"));
			}
		}
	}
}
