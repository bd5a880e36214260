-- Stands in for the lab's server database (not in this repository): the tables its procedures and REST paths use.
-- Tables read or written as JSON name their columns after the app models' C# properties.
CREATE TABLE cities (Id INTEGER PRIMARY KEY, City TEXT);
CREATE TABLE centres (Id INTEGER PRIMARY KEY, City_Id INTEGER, Centre_Name TEXT, Center_Type TEXT, Address TEXT, Email TEXT, Password TEXT, Lab_Code TEXT);
CREATE TABLE technicians (Id INTEGER PRIMARY KEY, Tech_Name TEXT, Mobile TEXT, Password TEXT, Centre_Id INTEGER);
CREATE TABLE tests (Id INTEGER PRIMARY KEY, Panel_Name TEXT, Test_Panel TEXT, Sample_Type TEXT, Container_Type TEXT, Volume TEXT, Instruction TEXT,
  Temperature TEXT, Method TEXT, Ass_Cut_Off TEXT, Report TEXT, Rate INTEGER, Lis_Id TEXT);
-- Temp = precaution, Temp1 = sample, Temp2 = report time, Temp3 = purpose
CREATE TABLE packages (Id INTEGER PRIMARY KEY, Package_Name TEXT, Temp TEXT, Temp1 TEXT, Temp2 TEXT, Temp3 TEXT, Rate INTEGER, Lis_Id TEXT);
CREATE TABLE package_tests (Package_Id INTEGER, Test_Id INTEGER);
-- the price list per city: Item_Type T = test, P = package
CREATE TABLE rates (Item_Type TEXT, Item_Id INTEGER, City_Id INTEGER, Rate INTEGER);
CREATE TABLE conditions (Id INTEGER PRIMARY KEY, Condition_Name TEXT);
CREATE TABLE condition_tests (Condition_Id INTEGER, Test_Id INTEGER);
-- patients (signed-up members and patients a technician registers); Temp1 = title
CREATE TABLE users (Id INTEGER PRIMARY KEY, Name TEXT, Age TEXT, City TEXT, Email TEXT, Gender TEXT, Mobile TEXT, Modify_By TEXT, Modify_On TEXT,
  OTP TEXT, Password TEXT, Rec_Count TEXT, Rec_Operation TEXT, Rec_State TEXT, Temp TEXT, Temp1 TEXT, Temp2 TEXT);
CREATE TABLE otps (Id INTEGER PRIMARY KEY, Mobile TEXT, OTP TEXT, Purpose TEXT, Created TEXT DEFAULT (datetime('now','localtime')));
CREATE TABLE messages (Id INTEGER PRIMARY KEY, Mobile TEXT, Kind TEXT, Text TEXT, Created TEXT DEFAULT (datetime('now','localtime')));
-- Total_Price = P (package) or T (test); Collection_Charge = report time; Temp1 = 'user' until an order takes the row, then the
-- patient's name; Temp2 = that order's no.
CREATE TABLE cart (Id INTEGER PRIMARY KEY, Item_Id TEXT, Item_Name TEXT, Price TEXT, Total_Price TEXT, Collection_Charge TEXT, User_Mob TEXT, City TEXT,
  User_Email_Id TEXT, User_Name TEXT, Modify_By TEXT, Modify_On TEXT, Temp TEXT, Temp1 TEXT, Temp2 TEXT);
CREATE TABLE coupons (Id INTEGER PRIMARY KEY, Coupon TEXT, Usage_Type TEXT, Test_Discount INTEGER, Package_Discount INTEGER);
CREATE TABLE user_discounts (Id INTEGER PRIMARY KEY, Email TEXT, Mobile TEXT, Coupon TEXT, Name TEXT, Created TEXT DEFAULT (datetime('now','localtime')));
CREATE TABLE discounts (Id INTEGER PRIMARY KEY, City_Id INTEGER, Category TEXT, Discount_Percent INTEGER);
CREATE TABLE delivery_charges (Id INTEGER PRIMARY KEY, City_Id INTEGER, ThreshHoldAmt TEXT, DeliveryAmt TEXT);
CREATE TABLE orders (Id INTEGER PRIMARY KEY, Order_Id TEXT, User_Mobile TEXT, Sub_Total TEXT, Discount_Amount TEXT, Collection_Charges TEXT, Coupon TEXT,
  Total_Amount TEXT, Collection_Type TEXT, Collection_Address TEXT, Center_Id TEXT, City_Id TEXT, Date_Time TEXT, Date TEXT, Time TEXT, Status TEXT,
  Origin TEXT, Allocate_Status TEXT, Origin_Id TEXT, IP TEXT, OTP TEXT, Technician TEXT, Collection_Date TEXT, Collection_Time TEXT, LAT TEXT, LONG TEXT,
  Rec_state TEXT, Modify_On TEXT, Modify_By TEXT, Temp TEXT, Temp1 TEXT, Temp2 TEXT, Temp3 TEXT, Temp4 TEXT);
-- Address = title, Rec_Operation = email, Rec_Count = discount %, Temp = item name, Temp1 = price
CREATE TABLE order_items (Id INTEGER PRIMARY KEY, Order_Id TEXT, Item_Id TEXT, Item_Type TEXT, Patient_Name TEXT, Age TEXT, Gender TEXT, Mobile TEXT,
  Address TEXT, Rec_State TEXT, Rec_Operation TEXT, Rec_Count TEXT, Modify_By TEXT, Modify_On TEXT, Temp TEXT, Temp1 TEXT, Temp2 TEXT);
CREATE TABLE payments (Id INTEGER PRIMARY KEY, Order_Id TEXT, Payment_Amount TEXT, Mode TEXT, Reference TEXT, Status TEXT, Date TEXT, Rec_State TEXT,
  Rec_Operation TEXT, Rec_Count TEXT, Modify_By TEXT, Modify_On TEXT, Temp TEXT, Temp1 TEXT, Temp2 TEXT);
CREATE TABLE registrations (Id INTEGER PRIMARY KEY, Order_Id TEXT, Message TEXT, VisitID TEXT, UHID TEXT, User_Mobile TEXT, Modify_By TEXT, Modify_On TEXT,
  Rec_Operation TEXT, Rec_State TEXT);
CREATE TABLE order_cancels (Id INTEGER PRIMARY KEY, Order_Id TEXT, Reason TEXT, Total_Price TEXT, Disc_Price TEXT, Collection_Charges TEXT, Collection_Type TEXT,
  Collection_Remarks TEXT, Payment_Mode TEXT, Trans_Id TEXT, Status TEXT, Timestamp TEXT, IP_Address TEXT, Rec_State TEXT, Rec_Count TEXT, Rec_Operation TEXT,
  Modify_By TEXT, Modify_On TEXT, Temp TEXT, Temp1 TEXT, Temp2 TEXT);
CREATE TABLE reports (test_id TEXT, Mobile TEXT, NAME TEXT, DATE TEXT, ReportTitle TEXT);
CREATE TABLE notifications (Id INTEGER PRIMARY KEY, Heading TEXT, Image TEXT, Date TEXT, "Desc" TEXT, Author TEXT);
CREATE TABLE prescriptions (Id INTEGER PRIMARY KEY, Name TEXT, Photo TEXT, Age_Unit TEXT, Age TEXT, Email TEXT, Mobile TEXT, Mobile2 TEXT, File TEXT,
  Created TEXT DEFAULT (datetime('now','localtime')));
-- the lab's registration system (lis-api.example)
CREATE TABLE lis_patients (Id INTEGER PRIMARY KEY, UHID TEXT, PName TEXT, Mobile TEXT, Gender TEXT, Age TEXT);
CREATE TABLE lis_visits (VisitID INTEGER PRIMARY KEY, UHID TEXT, Title TEXT, PName TEXT, Age TEXT, Gender TEXT, Mobile TEXT, Address TEXT, EmailID TEXT,
  TestIDs TEXT, City TEXT, SNRTestID TEXT, BarcodeNo TEXT UNIQUE, PaymentDetail TEXT, CentreId TEXT, Created TEXT DEFAULT (datetime('now','localtime')));
-- field associates (IxteZo)
CREATE TABLE ffs_users (Id INTEGER PRIMARY KEY, Name TEXT, Phone_no TEXT, Email_Id TEXT, Designation TEXT, Password TEXT);
CREATE TABLE ffs_cities (Id INTEGER PRIMARY KEY, City TEXT, Created_By TEXT);
CREATE TABLE doctors (Id INTEGER PRIMARY KEY, Name TEXT, City_Id INTEGER, Speciality TEXT);
-- Status p = pending (editable), A = approved
CREATE TABLE schedules (Id INTEGER PRIMARY KEY, User_Id TEXT, Schedule_date TEXT, Number_of_doctors TEXT, City TEXT, City_Id TEXT, Email TEXT, Status TEXT);
CREATE TABLE calls (Id INTEGER PRIMARY KEY, Schedule_Id TEXT, User_Id TEXT, Call_Details_Date TEXT, Call_Details_time TEXT, Description TEXT, Call_Type TEXT,
  Latitude TEXT, Longitude TEXT, Joint TEXT, Joint_Name TEXT, City_Id TEXT, Email TEXT, Doctor_Name TEXT, Doctor_Id TEXT);
