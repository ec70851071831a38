// Stand-in for the outside GetProductClass library: reads a product's unit from the product workbook
// (first sheet: product id, name, unit) through ExcelDataReader.
using System;
using System.IO;
using ExcelDataReader;

namespace GetProductClass
{
	public class GetProductInfo
	{
		public string GetThisProductUnit(string productId, string excelFile)
		{
			using (FileStream stream = File.OpenRead(excelFile))
			using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
			{
				while (reader.Read())
					if (Convert.ToString(reader.GetValue(0)).Trim() == productId)
						return Convert.ToString(reader.GetValue(2));
			}
			return string.Empty;
		}
	}
}
