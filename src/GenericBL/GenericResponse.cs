using System.Collections.Generic;
using System.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The result every business method hands back: a status, the messages to show, and the data.
    /// It starts as a success; a method sets ResponseStatus false on its failure branch.
    /// </summary>
    public class GenericResponse
    {
        public GenericResponse()
        {
            ResponseStatus = true;
            Messages = new List<string>();
        }

        public bool ResponseStatus { get; set; }
        public List<string> Messages { get; set; }
        public DataSet ResponseDataset { get; set; }
        public object ResponseObject { get; set; }
        public int ResponseCode { get; set; }
        public string ResponseString { get; set; }
        public int SucessRecords { get; set; }
        public int FailedRecords { get; set; }
    }
}
