/*
 * Collects field and value pairs in the order added and joins them as field=value separated by &,
 * with no encoding. With no pairs, GetData returns an empty string.
 */
using System.Collections;
using System.Web;
using System.Web.Services;

namespace Down
{
	/// <summary>
	/// RequestData 的摘要说明。
	/// </summary>
	public class RequestData
	{
		private	struct data
		{
			public string Field;
			public string Value;
		}
		private ArrayList arr = new ArrayList();
        public RequestData()
        {
        }
		
		public string  GetData()
		{
			string sData = "";
			for (int i = 0; i < arr.Count; i ++)
			{
				data node = (data)arr[i];
				if (sData.Length > 0 ) sData += "&";
				  sData += node.Field + "=" + node.Value;

			}
			return sData;
		}
		public void AddField (string Field , string Value)
		{
			data node = new data();
			node.Field = Field;
			node.Value = Value;
			
			arr.Add (node);
		}
	}
}
