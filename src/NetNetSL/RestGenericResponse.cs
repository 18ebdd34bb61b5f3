using System.Collections.Generic;

namespace NetNetSL
{
    /// <summary>
    /// The answer of the REST handlers and of the scheduler API: a status, the data and the
    /// messages to show. Read back from the scheduler's JSON as well.
    /// </summary>
    public class RestGenericResponse
    {
        public RestGenericResponse()
        {
            Messages = new List<string>();
        }

        public bool ResponseStatus { get; set; }
        public object ResponseObject { get; set; }
        public List<string> Messages { get; set; }
    }
}
