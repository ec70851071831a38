/*
 * Carries the request body text; SRWebClient.Request posts it, or sends a GET when it is empty.
 */
namespace Down
{
	/// <summary>
	/// RequestData 的摘要说明。
	/// </summary>
	public class RequestData
	{
		protected string _data="";
		public string GetData()
		{
			return _data;
		}
	}
}
