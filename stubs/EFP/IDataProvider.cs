// Part of the EFP library (the maker's e-file engine cannot be had here): the source of filing data that
// the engine and its editor read.
using System.Collections.Generic;

namespace Syvetix.EFP
{
    /// <summary>
    /// Filing data handed to the EFP engine.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// The employees of a company that have a local with the given state and local code, each as its
        /// fields by name. A null or empty argument matches anything; extraParameters (may be null) are
        /// further field = value conditions.
        /// </summary>
        IEnumerable<Dictionary<string, object>> EmployeesForLocal(string companyID, string state, string localCode, List<SearchParameter> extraParameters);
    }
}
