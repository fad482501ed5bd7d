using System.Data;

namespace DorteVan
{
    /// <summary>
    /// Saves a DataTable to an XML file with its schema and reads it back.
    /// </summary>
    public static class DataTable_ExportImport
    {
        public static void GetDataSourceToFile(DataTable pobjTable, string pstrFilePath)
        {
            if (string.IsNullOrEmpty(pobjTable.TableName))
                pobjTable.TableName = "Table";
            pobjTable.WriteXml(pstrFilePath, XmlWriteMode.WriteSchema);
        }

        public static DataTable GetDataSourceFromFile(string pstrFilePath)
        {
            DataTable ldtTable = new DataTable();
            ldtTable.ReadXml(pstrFilePath);
            return ldtTable;
        }
    }
}
