/*
 * Holds one shopping-cart entry as plain settable properties: the item, its price, total and
 * collection charge, and the user's mobile, city, email and name. Every amount is kept as a
 * string, not a number.
 */
namespace Calvatro.Model
{
	public class CartList
	{
		public long Id {get; set;}
		public string Item_Id {get; set;}
public string Item_Name {get; set;}
public string Price {get; set;}
public string Total_Price {get; set;}
public string Collection_Charge {get; set;}
       public string User_Mob { get; set; }
       public string City { get; set; }
       public string User_Email_Id { get; set; }
       public string User_Name { get; set; }
       public string Modify_By { get; set; }
       public string Modify_On { get; set; }
public string Temp {get; set;}
	
public string Temp1 {get; set;}

public string Temp2 {get; set;}

   
	}
}
