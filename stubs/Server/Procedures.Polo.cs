// Stands in for the lab's web server (not in this repository): the stored procedures the staff / member pages in Polo call,
// each as parameterized SQL over the store (@p1.. = the ~-separated fields after the procedure name).
namespace LabServer
{
    public static partial class Lab
    {
        static readonly Dictionary<string, string> Polo = new()
        {
            ["Tb_City_Select_All_App"] = "SELECT Id, City FROM cities ORDER BY City",
            ["Tb_Collection_Centre_Select_All"] = "SELECT Id, Centre_Name, Address FROM centres ORDER BY City_Id, Centre_Name",
            ["Tb_Notification_Select_All_App"] = "SELECT Id, Heading, Image FROM notifications ORDER BY Id DESC",
            ["Tb_Notification_Select_Id_App"] = "SELECT Id, Heading, Image, Date, \"Desc\", Author FROM notifications WHERE Id = @p1",
            ["Tb_Condition_Select_All"] = "SELECT Id, Condition_Name FROM conditions ORDER BY Condition_Name",
            ["Tb_Tests_Select_By_Cond_Id_App"] = "SELECT t.Id, t.Test_Panel, t.Panel_Name, t.Instruction, t.Report, t.Sample_Type, x.Rate AS Rate_Test " +
                "FROM condition_tests k JOIN tests t ON t.Id = k.Test_Id JOIN rates x ON x.Item_Type = 'T' AND x.Item_Id = t.Id AND x.City_Id = @p2 " +
                "WHERE k.Condition_Id = @p1 ORDER BY t.Panel_Name",
            ["Tb_Add_To_Cart_Test_Insert_App"] = "INSERT INTO cart (Item_Id, Item_Name, Price, Total_Price, Collection_Charge, User_Mob, User_Email_Id, User_Name, Temp1, Modify_On) " +
                $"SELECT @p1, @p2, @p3, 'T', @p7, @p4, @p5, @p6, 'user', {Now} WHERE NOT EXISTS (SELECT 1 FROM cart WHERE User_Mob = @p4 AND Item_Id = @p1 AND Temp1 = 'user'); {Done("Already in the cart")}",
            // report OTP (oid~mobile): replies the 4-digit OTP
            ["Send_Otp_Only"] = "INSERT INTO otps (Mobile, OTP, Purpose) SELECT @p2, abs(random()) % 9000 + 1000, 'report' " +
                $"WHERE {Mobile10.Replace("@p1", "@p2")}; SELECT CASE WHEN changes() = 0 THEN 'Fail~Invalid mobile number' ELSE (SELECT OTP FROM otps WHERE Id = last_insert_rowid()) END",
            // associate sign in: exactly Id, Name, Phone_no, Email_Id, Designation (stored positionally in tb_local_user_ffs)
            ["Tb_Users_ByCred_Select_FFS_App"] = "SELECT Id, Name, Phone_no, Email_Id, Designation FROM ffs_users WHERE Phone_no = @p1 AND Password = @p2 AND @p2 <> ''",
        };
    }
}
