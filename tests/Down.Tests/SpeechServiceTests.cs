/*
 * Checks the speech web service's Get against Tongji rows. For one day it should return only the
 * main calls, each with the question whose Info_ID equals the call's querycontents.
 */
using System;
using System.Linq;
using System.Xml;
using Xunit;

namespace Down.Tests
{
	public class SpeechServiceTests
	{
		static void Call(string id, string query, DateTime day, int main)
		{
			// phonedate carries the time of the call, and main is the flag the service filters on.
			Db.Insert("Tongji", "id", id, "channelnumber", "3", "phonenumber", "0991" + id, "querycontents", query, "turnontime", "35",
				"phonedate", day, "istruephone", "1", "phonestyle", "2", "main", main);
		}

		[Fact]
		public void GetGivesTheDaysMainCallsWithTheirQuestions()
		{
			Db.Run("DELETE FROM [Tongji]");
			Db.Insert("KejiXX", "ID", "1", "Info_ID", "tj-q1", "Question", "棉花怎么打顶？");
			var day = new DateTime(2026, 12, 10);
			// Only calls 1 and 2 qualify: call 3 is not main and call 4 is on the day before. Call
			// 2's query has no matching question, so its question is empty.
			Call("1", "tj-q1", day.AddHours(9), 1);
			Call("2", "tj-none", day.AddHours(15), 1);
			Call("3", "tj-q1", day.AddHours(10), 0);
			Call("4", "tj-q1", day.AddDays(-1).AddHours(10), 1);

			var doc = new XmlDocument();
			doc.LoadXml(new GetTongjiProxy(Browser.Site + "GetSpeechService.asmx").Get(day));
			var calls = doc.SelectNodes("/dataset/tongji");
			Assert.Equal(2, calls.Count);
			var first = (XmlElement)doc.SelectSingleNode("/dataset/tongji[@id='1']");
			Assert.Equal("3|09911|tj-q1|35|1|2|1|棉花怎么打顶？", string.Join("|", new[] { "channelnumber", "phonenumber", "querycontents", "turnontime", "istruephone", "phonestyle", "main", "question" }.Select(first.GetAttribute)));
			Assert.Equal(day.AddHours(9), DateTime.Parse(first.GetAttribute("phonedate")));
			Assert.Equal("", ((XmlElement)doc.SelectSingleNode("/dataset/tongji[@id='2']")).GetAttribute("question"));

			// Five days later there are no calls, which gives an empty dataset rather than an
			// error.
			doc.LoadXml(new GetTongjiProxy(Browser.Site + "GetSpeechService.asmx").Get(day.AddDays(5)));
			Assert.Equal(0, doc.SelectNodes("/dataset/tongji").Count);
		}
	}
}
