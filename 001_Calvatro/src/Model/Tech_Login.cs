/*
 * Holds a technician's login record: name, password, OTP, centre and mobile, plus record-state and
 * audit fields. Every value except Id is a string.
 */
namespace Calvatro.Model
{
	public class Tech_Login
	{
		public long Id {get; set;}
		public string Tech_Name {get; set;}
public string Password {get; set;}
public string OTP {get; set;}
public string Centre_Id {get; set;}
public string Mobile {get; set;}
public string Rec_State {get; set;}
public string Rec_Count {get; set;}
public string Rec_Operation {get; set;}
public string Modify_By {get; set;}
public string Modify_On {get; set;}
public string Temp {get; set;}
public string Temp1 {get; set;}
public string Temp2 {get; set;}
	}
}
