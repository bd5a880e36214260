namespace TestXamarinApp.Model
{
    /// <summary>
    /// A lab report of a mobile number, as the report list binds it.
    /// </summary>
    public class Employee
    {
        public string test_id { get; set; }
        public string NAME { get; set; }
        public string DATE { get; set; }
        public string ReportTitle { get; set; }
    }
}
