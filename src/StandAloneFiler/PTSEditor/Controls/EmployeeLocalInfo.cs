/*
 * Caches one company and locality's employee rows and hands them back in the data provider's
 * dictionary form. Init must run first: it records the company, state and local code, builds a
 * DataTable with one string column per utilized Employee field, and copies each provider row into
 * it. EmployeesForLocal then replays those rows, filtered against the recorded keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Syvetix.EFP.UtilizedDataCollector;
using Syvetix.EFP;

namespace Syvetix.StandAloneFiler.PTSEditor.Controls
{
    public partial class EmployeeLocalInfo : UserControl
    {
        List<UtilizedDataField> utilizedData;
        string companyID, state, localCode;
        DataTable boundData;
        public EmployeeLocalInfo()
        {
            InitializeComponent();
            
        }

        private System.Type GetFieldDataType(string fieldName)
        {
            // everything is a string right now.
            return typeof(string);
        }

        public void Init(List<UtilizedDataField> utilizedData, IDataProvider dataProvider, string companyID, string state, string localCode)
        {
            this.utilizedData = utilizedData;
            this.companyID = companyID;
            this.state = state;
            this.localCode = localCode;

            boundData = new DataTable();
            // Add the columns that will be bound.
            foreach (UtilizedDataField udf in utilizedData)
            {
                // Only Employee fields get columns, and a repeated field name makes Columns.Add
                // throw DuplicateNameException.
                if (udf.ParentDataEntity.Name == "Employee")
                {
                   this.boundData.Columns.Add(udf.FieldName, GetFieldDataType(udf.FieldName));
                }
            }

            foreach (Dictionary<string, object> row in dataProvider.EmployeesForLocal(companyID, state, localCode, null))
            {
                DataRow boundDataRow = boundData.NewRow();

                foreach(DataColumn col in boundData.Columns)
                {
                    // A provider row missing a column leaves DBNull in that cell, and provider
                    // keys with no column are dropped.
                    if (row.ContainsKey(col.ColumnName))
                    {
                        boundDataRow[col] = row[col.ColumnName];
                    }
                }

                boundData.Rows.Add(boundDataRow);
            }



        }

        public IEnumerable<Dictionary<string, object>> EmployeesForLocal(string CompanyID, string State, string LocalCode, string MunicipalityCode)
        {
            // A null or empty argument acts as a wildcard, while a differing non-empty one yields
            // nothing. As an iterator, these checks run on the first enumeration, not on the call.
            if (CompanyID != this.companyID && !String.IsNullOrEmpty(CompanyID)) yield break;
            if (State != this.state && !String.IsNullOrEmpty(State)) yield break;
            if (LocalCode != this.localCode && !String.IsNullOrEmpty(LocalCode)) yield break;

            foreach (DataRow row in this.boundData.Rows)
            {

                // Each enumeration builds new dictionaries, so editing them does not change
                // boundData.
                Dictionary<string, object> rowOut = new Dictionary<string, object>();
                foreach (DataColumn col in row.Table.Columns)
                {
                    rowOut.Add(col.ColumnName, row[col]);
                }

                yield return rowOut;
            }


        }
    }
}
