// Stands in for the lab's web server (not in this repository): the stored procedures the patient app part (Ivy) calls,
// each as parameterized SQL over the store (@p1.. = the ~-separated fields after the procedure name).
// GetData_* procedures reply with their rows; posted procedures reply with the first cell of their last SELECT (else "Success").
namespace LabServer
{
    public static partial class Lab
    {
        const string Mobile10 = "length(@p1) = 10 AND @p1 NOT GLOB '*[^0-9]*'";
        const string Registered = "ifnull(Password, '') <> ''";
        const string Now = "datetime('now','localtime')";
        static string Done(string fail) => $"SELECT CASE WHEN changes() = 0 THEN 'Fail~{fail}' ELSE 'Success' END";
        static string PackageCols(string city) =>
            "(SELECT group_concat(t.Panel_Name, ',') FROM package_tests k JOIN tests t ON t.Id = k.Test_Id WHERE k.Package_Id = p.Id) AS Constituent, " +
            "(SELECT group_concat(k.Test_Id, ',') FROM package_tests k WHERE k.Package_Id = p.Id) AS Package_Constituent, " +
            $"p.Temp, p.Temp1, p.Temp2, p.Temp3 FROM packages p LEFT JOIN rates x ON x.Item_Type = 'P' AND x.Item_Id = p.Id AND x.City_Id = {city} ";
        const string CartCols = "c.Id, c.Item_Id, c.Item_Name, c.Price, c.Total_Price, c.Collection_Charge, c.Temp1";

        static readonly Dictionary<string, string> Ivy = new()
        {
            // sign in: exactly Id, Name, Mobile, Email, City (stored positionally in tb_local_user)
            ["Tb_Users_ByCred_Select_App"] = $"SELECT Id, Name, Mobile, Email, City FROM users WHERE Mobile = @p1 AND Password = @p2 AND {Registered} ORDER BY Id LIMIT 1",
            ["Tb_User_Select_By_Pk_App"] = $"SELECT Id, Name, Age, Gender, Email, Temp1, Mobile, City FROM users WHERE Mobile = @p1 AND {Registered} ORDER BY Id LIMIT 1",
            // sign up: a 4-digit OTP for the mobile, read back by the check procedure, then the profile
            ["Tb_App_Insert"] = $"INSERT INTO otps (Mobile, OTP, Purpose) SELECT @p1, abs(random()) % 9000 + 1000, 'signup' WHERE {Mobile10}; {Done("Invalid mobile number")}",
            ["Tb_User_Select_By_Pk_OTP_Chk_App"] = "SELECT Id, Mobile, OTP FROM otps WHERE Mobile = @p1 AND Purpose = 'signup' ORDER BY Id DESC LIMIT 1",
            ["Tb_User_Update_By_Pk_App"] = "INSERT INTO users (Name, Age, Gender, Email, Password, Mobile, Temp1, City, Rec_State, OTP, Modify_On) " +
                $"SELECT @p1, @p2, @p3, @p4, @p5, @p6, @p7, '', 'I', (SELECT OTP FROM otps WHERE Mobile = @p6 AND Purpose = 'signup' ORDER BY Id DESC LIMIT 1), {Now} " +
                $"WHERE @p5 <> '' AND NOT EXISTS (SELECT 1 FROM users WHERE Mobile = @p6 AND {Registered}); {Done("User already exists")}",
            // forgotten password
            ["Tb_App_Otp_Pwd_upd"] = "INSERT INTO otps (Mobile, OTP, Purpose) SELECT @p1, abs(random()) % 9000 + 1000, 'password' " +
                $"WHERE EXISTS (SELECT 1 FROM users WHERE Mobile = @p1 AND {Registered}); {Done("Mobile number not registered")}",
            ["Tb_User_Select_By_Pk_OTP_Chk_Chngpwd_App"] = "SELECT Id, Mobile, OTP FROM otps WHERE Mobile = @p1 AND Purpose = 'password' ORDER BY Id DESC LIMIT 1",
            ["Tb_User_Update_Pas_By_Mob_App"] = $"UPDATE users SET Password = @p2, Modify_On = {Now} WHERE Mobile = @p1 AND {Registered} AND @p2 <> ''; {Done("Mobile number not registered")}",
            // tests and packages of a city (Rate_Test / Rate_Package are whole rupees)
            ["Tb_Tests_Select_By_PName_App"] = "SELECT t.Id, t.Test_Panel, t.Panel_Name, t.Instruction, t.Report, t.Sample_Type, x.Rate AS Rate_Test FROM tests t " +
                "JOIN rates x ON x.Item_Type = 'T' AND x.Item_Id = t.Id AND x.City_Id = @p2 WHERE t.Panel_Name LIKE '%' || @p1 || '%' ORDER BY t.Panel_Name",
            ["Tb_Tests_Select_By_Id_App_Tstonly"] = "SELECT t.Id, t.Panel_Name, ifnull(x.Rate, t.Rate) AS Rate_Test FROM tests t " +
                "LEFT JOIN rates x ON x.Item_Type = 'T' AND x.Item_Id = t.Id AND x.City_Id = @p2 WHERE " + InList + " ORDER BY t.Id",
            ["Tb_Package_Select_All_App"] = "SELECT p.Id, p.Package_Name, x.Rate AS Rate_Package, " + PackageCols("@p1") + "WHERE x.Rate IS NOT NULL ORDER BY p.Id",
            // by id; the city's rate, else the list rate
            ["Tb_Package_Select_By_Id_App"] = "SELECT p.Id, p.Package_Name, ifnull(x.Rate, p.Rate) AS Rate_Package, " + PackageCols("@p2") + "WHERE p.Id = @p1",
            // cart (Total_Price P = package, T = test; Collection_Charge = report time; Temp1 'user' until an order takes the row)
            ["Tb_Add_To_Cart_Panel_Insert_App"] = "INSERT INTO cart (Item_Id, Item_Name, Price, Total_Price, Collection_Charge, User_Mob, User_Email_Id, User_Name, Temp1, Modify_On) " +
                $"SELECT @p1, @p2, @p3, 'P', @p7, @p4, @p5, @p6, 'user', {Now} WHERE NOT EXISTS (SELECT 1 FROM cart WHERE User_Mob = @p4 AND Item_Id = @p1 AND Temp1 = 'user'); {Done("Already in the cart")}",
            ["Tb_Add_To_Cart_Select_By_Mob_App"] = "SELECT Id, Item_Id, Item_Name, Price FROM cart WHERE User_Mob = @p1 ORDER BY Id",
            ["Tb_Add_To_Cart_Select_By_Mob_App1_No_Discount"] = $"SELECT {CartCols}, " +
                "ifnull((SELECT Discount_Percent FROM discounts WHERE City_Id = @p2 AND Category = 'Package'), 0) AS Discount_package, " +
                "ifnull((SELECT Discount_Percent FROM discounts WHERE City_Id = @p2 AND Category = 'Test'), 0) AS Discount_test FROM cart c WHERE c.User_Mob = @p1 ORDER BY c.Id",
            ["Tb_Coupon_Code_Check_App"] = "SELECT Id, Coupon, Usage_Type FROM coupons WHERE Coupon = upper(trim(@p1))",
            // rows when the user already used the coupon or has placed orders (one-time coupons are for new users)
            ["Tb_User_Discount_Applied_Check_App"] = "SELECT Id, Coupon, Mobile FROM user_discounts WHERE Coupon = upper(trim(@p1)) AND Mobile = @p2 " +
                "UNION ALL SELECT Id, Order_Id, User_Mobile FROM orders WHERE User_Mobile = @p2 AND Status IN ('Pending', 'Complete')",
            ["Tb_Add_To_Cart_Select_By_Mob_App1_New_Coupon_Apply"] = $"SELECT {CartCols}, d.packDiscount, d.testDescount, " +
                "d.packDiscount + d.testDescount AS TotalDiscount, d.Sub - d.packDiscount - d.testDescount AS Total FROM cart c, " +
                "(SELECT CAST(round(sum(CASE WHEN k.Total_Price = 'P' THEN CAST(k.Price AS INTEGER) * ifnull(cp.Package_Discount, 0) ELSE 0 END) / 100.0) AS INTEGER) AS packDiscount, " +
                "CAST(round(sum(CASE WHEN k.Total_Price <> 'P' THEN CAST(k.Price AS INTEGER) * ifnull(cp.Test_Discount, 0) ELSE 0 END) / 100.0) AS INTEGER) AS testDescount, " +
                "sum(CAST(k.Price AS INTEGER)) AS Sub FROM cart k LEFT JOIN coupons cp ON cp.Coupon = upper(trim(@p2)) WHERE k.User_Mob = @p1) d " +
                "WHERE c.User_Mob = @p1 ORDER BY c.Id",
            // rows not yet taken by an order; no row at all when the cart is empty
            ["Tb_Add_To_Cart_count_By_Mob_App"] = "SELECT count(CASE WHEN Temp1 = 'user' THEN 1 END) AS cnt FROM cart WHERE User_Mob = @p1 HAVING count(*) > 0",
            ["Tb_Add_To_Cart_Delete_By_Mob_App"] = "DELETE FROM cart WHERE User_Mob = @p1; SELECT changes() AS Deleted",
            ["Tb_Add_To_Cart_Delete_By_Pk_App"] = "DELETE FROM cart WHERE Id = @p1",
            // cart Id, order no., item id, patient: the cart row and that patient's item of the order
            ["Tb_Add_To_Cart_Item_Delete_By_Pk_App"] = "DELETE FROM cart WHERE Id = @p1; DELETE FROM order_items WHERE trim(Order_Id) = trim(@p2) AND Item_Id = @p3 AND Patient_Name = @p4",
            ["Tb_Add_To_User_Discount_Insert_App"] = "INSERT INTO user_discounts (Email, Mobile, Coupon, Name) VALUES (@p1, @p2, upper(trim(@p3)), @p4)",
            // messages the lab would send by SMS, kept in a table
            ["Send_Cnfrm_Msg_Only"] = "INSERT INTO messages (Mobile, Kind, Text) SELECT @p2, 'confirm', 'Your order ' || @p1 || ' is placed.' " +
                $"WHERE {Mobile10.Replace("@p1", "@p2")}; {Done("Invalid mobile number")}",
            ["Send_Cancel_Order_Msg_Only"] = "INSERT INTO messages (Mobile, Kind, Text) SELECT @p2, 'cancel', 'Your order ' || @p1 || ' is cancelled.' " +
                $"WHERE {Mobile10.Replace("@p1", "@p2")}; {Done("Invalid mobile number")}",
            // prescription picture: name, photo name, age unit index, age, email, mobile, mobile, stored file
            ["Post_UpdPicProfile"] = "INSERT INTO prescriptions (Name, Photo, Age_Unit, Age, Email, Mobile, Mobile2, File) VALUES " +
                "(@p1, @p2, CASE @p3 WHEN '1' THEN 'Months' WHEN '2' THEN 'Days' ELSE 'Years' END, @p4, @p5, @p6, @p7, @p8)",
        };
    }
}
