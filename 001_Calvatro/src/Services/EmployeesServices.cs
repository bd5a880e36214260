using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.RestClient;
using TestXamarinApp.Model;

namespace TestXamarinApp.Services
{
    /// <summary>
    /// The lab reports of a mobile number.
    /// </summary>
    public class EmployeesServices
    {
        public Task<List<Employee>> GetEmployeesAsync(string mobile)
        {
            return new RestClient<Employee>().GetAsyncData("Report/ByMobile/" + mobile);
        }
    }
}
