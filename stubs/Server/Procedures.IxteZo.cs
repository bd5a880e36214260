// Stands in for the lab's web server (not in this repository): the stored procedures the field associates' part (IxteZo)
// calls, each as parameterized SQL over the store (@p1.. = the ~-separated fields after the procedure name). Dates are dd-MM-yyyy.
namespace LabServer
{
    public static partial class Lab
    {
        const string CallCols = "SELECT c.Id, c.Doctor_Name AS Name, ifnull(f.City, '') AS City, c.Description, c.Call_Details_time, c.Call_Details_Date " +
            "FROM calls c LEFT JOIN ffs_cities f ON f.Id = c.City_Id WHERE c.User_Id = @p1 AND c.Call_Details_Date = @p2 ";

        static readonly Dictionary<string, string> IxteZo = new()
        {
            ["Tb_City_Select_All_ffs_App"] = "SELECT Id, City FROM ffs_cities ORDER BY City",
            ["Tb_City_Insert_ffs_App"] = "INSERT INTO ffs_cities (City, Created_By) SELECT trim(@p1), @p2 WHERE trim(@p1) <> '' " +
                $"AND NOT EXISTS (SELECT 1 FROM ffs_cities WHERE lower(City) = lower(trim(@p1))); {Done("City already exists")}",
            ["Tb_Select_Doctors_ffs_By_City_App"] = "SELECT Id, Name FROM doctors WHERE City_Id = @p1 ORDER BY Name",
            ["Tb_User_ffs_Select_All_App"] = "SELECT Id, Name FROM ffs_users ORDER BY Name",
            ["Tb_Schedule_ffss_Select_By_UserId_App"] = "SELECT Id, Schedule_date, Number_of_doctors, City, Status FROM schedules WHERE User_Id = @p1 ORDER BY Id DESC",
            ["Tb_Schedule_ffss_Select_By_UserId_Date_App"] = "SELECT Id, Status FROM schedules WHERE User_Id = @p1 AND Schedule_date = @p2",
            ["Tb_Schedule_ffss_Select_By_UserId_CurrentDate_App"] = "SELECT Id, Schedule_date, Number_of_doctors, City, City_Id, Status FROM schedules " +
                "WHERE User_Id = @p1 AND Schedule_date = @p2 ORDER BY Id",
            // user id, date, null, number of calls, email, city name, email / schedule id
            ["Tb_Schedule_ffs_Insert_App"] = "INSERT INTO schedules (User_Id, Schedule_date, Number_of_doctors, City, City_Id, Email, Status) " +
                "VALUES (@p1, @p2, @p4, @p6, (SELECT Id FROM ffs_cities WHERE City = @p6 LIMIT 1), @p5, 'p')",
            ["Tb_Schedule_ffs_Update_App"] = "UPDATE schedules SET Schedule_date = @p2, Number_of_doctors = @p4, Email = @p5, City = @p6, " +
                $"City_Id = (SELECT Id FROM ffs_cities WHERE City = @p6 LIMIT 1) WHERE Id = @p7 AND User_Id = @p1 AND Status = 'p'; {Done("Schedule cannot be edited")}",
            // the day's calls: all of them, and (App0) those made outside a schedule
            ["Tb_Call_Details_ffs_Select_By_UserId_CurrentDate_App"] = CallCols + "ORDER BY c.Id",
            ["Tb_Call_Details_ffs_Select_By_UserId_CurrentDate_App0"] = CallCols + "AND c.Schedule_Id = '0' ORDER BY c.Id",
            // schedule id (0 = none), user id, date, time, description, call type, lat, long, joint Yes/No, joint name, city id, email, doctor, email, doctor id
            ["Tb_Call_Details_ffs_Insert_App"] = "INSERT INTO calls (Schedule_Id, User_Id, Call_Details_Date, Call_Details_time, Description, Call_Type, Latitude, Longitude, " +
                "Joint, Joint_Name, City_Id, Email, Doctor_Name, Doctor_Id) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p15)",
        };
    }
}
