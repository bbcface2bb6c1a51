// Stand-in for the EFP library's advanced editor (the maker's editor cannot be had here): a plain dialog
// that shows the employees of the data and gives the same data back.
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Syvetix.EFP.Editor
{
    /// <summary>
    /// The advanced-mode editor of a filing's data. Shows each employee as a row (read only); OK returns
    /// DialogResult.OK and the data unchanged.
    /// </summary>
    public partial class PTSEditForm : Form
    {
        private IDataProvider dataProvider;

        public PTSEditForm(string submissionType, string atlasJurisdiction, string atlasType, int atlasID, IDataProvider data,
            string jurisdictionName, string taxType, string subType, bool flag)
        {
            InitializeComponent();
            this.dataProvider = data;
            this.Text = string.Format("{0} {1} - Advanced Editor", jurisdictionName, atlasType);
            this.labTitle.Text = string.Format("{0} {1} {2} ({3}, Atlas ID {4})", jurisdictionName, atlasType, submissionType, atlasJurisdiction, atlasID);

            DataTable table = new DataTable();
            foreach (Dictionary<string, object> row in data.EmployeesForLocal(null, null, null, null))
            {
                DataRow dataRow = table.NewRow();
                foreach (KeyValuePair<string, object> field in row)
                {
                    if (!table.Columns.Contains(field.Key))
                        table.Columns.Add(field.Key, typeof(string));
                    dataRow[field.Key] = field.Value;
                }
                table.Rows.Add(dataRow);
            }
            this.gridData.DataSource = table;
        }

        /// <summary>
        /// The data the dialog was opened with.
        /// </summary>
        public IDataProvider DataProvider
        {
            get { return this.dataProvider; }
        }
    }
}
