-- Stands in for the lab's server data (not in this repository): plain sample rows, loaded afresh at every server start.
INSERT INTO cities (Id, City) VALUES (1, 'Pune'), (2, 'Mumbai'), (3, 'Nagpur');

INSERT INTO centres (Id, City_Id, Centre_Name, Center_Type, Address, Email, Password, Lab_Code) VALUES
 (1, 1, 'Northwind Diagnostics Pune Central', 'Lab', 'FC Road, Shivajinagar, Pune 411004', 'pune.central@northwind.example', 'centre123', 'PNQ01'),
 (2, 1, 'Northwind Kothrud Collection Centre', 'Collection Centre', 'Karve Road, Kothrud, Pune 411038', 'kothrud@northwind.example', 'kothrud123', 'PNQ02'),
 (3, 2, 'Northwind Andheri Centre', 'Lab', 'SV Road, Andheri West, Mumbai 400058', 'andheri@northwind.example', 'andheri123', 'BOM01');

INSERT INTO technicians (Id, Tech_Name, Mobile, Password, Centre_Id) VALUES
 (1, 'Ravi Kumar', '9123456780', 'tech123', 1), (2, 'Sunil Patil', '9123456781', 'tech456', 1), (3, 'Priya Nair', '9123456782', 'tech789', 3);

INSERT INTO tests (Id, Panel_Name, Test_Panel, Sample_Type, Instruction, Report, Rate) VALUES
 (1, 'Complete Blood Count', 'Haematology', 'Blood', 'No fasting required', 'Same Day', 300),
 (2, 'Uric Acid', 'Biochemistry', 'Blood', 'No fasting required', 'Same Day', 250),
 (10, 'Lipid Profile', 'Biochemistry', 'Blood', '10-12 hours fasting required', 'Same Day', 650),
 (22, 'Total IgE', 'Immunology', 'Blood', 'No fasting required', '2 Days', 900),
 (29, 'Rheumatoid Factor', 'Immunology', 'Blood', 'No fasting required', 'Next Day', 450),
 (44, 'C-Reactive Protein', 'Immunology', 'Blood', 'No fasting required', 'Same Day', 500),
 (124, 'Liver Function Test', 'Biochemistry', 'Blood', 'No fasting required', 'Same Day', 700),
 (129, 'Kidney Function Test', 'Biochemistry', 'Blood', 'No fasting required', 'Same Day', 700),
 (235, 'Serum Iron', 'Biochemistry', 'Blood', 'Morning sample preferred', 'Next Day', 400),
 (244, 'Vitamin B12', 'Immunology', 'Blood', 'No fasting required', '2 Days', 900),
 (256, 'Fasting Blood Sugar', 'Biochemistry', 'Blood', '8-10 hours fasting required', 'Same Day', 100),
 (274, 'Post Prandial Blood Sugar', 'Biochemistry', 'Blood', 'Two hours after a meal', 'Same Day', 100),
 (301, 'Stool Routine', 'Clinical Pathology', 'Stool', 'Sterile container', 'Same Day', 200),
 (333, 'Haemoglobin', 'Haematology', 'Blood', 'No fasting required', 'Same Day', 150),
 (356, 'Urine Routine', 'Clinical Pathology', 'Urine', 'Early morning sample', 'Same Day', 200),
 (358, 'ECG', 'Cardiology', 'None', 'Rest for 5 minutes before', 'Same Day', 350),
 (372, 'HbA1c', 'Biochemistry', 'Blood', 'No fasting required', 'Same Day', 700),
 (404, 'Urine Microalbumin', 'Clinical Pathology', 'Urine', 'Early morning sample', 'Next Day', 600),
 (436, 'Vitamin D (25-OH)', 'Immunology', 'Blood', 'No fasting required', '2 Days', 1500),
 (457, 'Thyroid Profile (T3 T4 TSH)', 'Immunology', 'Blood', 'No fasting required', 'Next Day', 550),
 (459, 'Free T4', 'Immunology', 'Blood', 'No fasting required', 'Next Day', 400),
 (483, 'Serum Ferritin', 'Immunology', 'Blood', 'No fasting required', 'Next Day', 800),
 (527, 'Calcium', 'Biochemistry', 'Blood', 'No fasting required', 'Same Day', 250);
UPDATE tests SET Lis_Id = 'LT' || Id, Container_Type = CASE Sample_Type WHEN 'Blood' THEN 'Vacutainer' ELSE 'Sterile container' END;

INSERT INTO packages (Id, Package_Name, Temp, Temp1, Temp2, Temp3, Rate) VALUES
 (1, 'Full Body Checkup', '10-12 hrs fasting required', 'Blood and Urine', '2 Days', 'A yearly check of the main organs', 1999),
 (2, 'Diabetes Care', '8-10 hrs fasting required', 'Blood and Urine', 'Same Day', 'Keeps blood sugar under watch', 999),
 (3, 'Adult Basic Package', '10-12 hrs fasting required', 'Blood and Urine', 'Same Day', 'Basic screening for adults', 799),
 (5, 'Senior Citizen Package', '10-12 hrs fasting required', 'Blood', '2 Days', 'Screening for people above 60', 1499),
 (8, 'Child Basic Package', 'No fasting required', 'Blood, Urine and Stool', 'Same Day', 'Basic screening for children', 599);
UPDATE packages SET Lis_Id = 'LP' || Id;
INSERT INTO package_tests (Package_Id, Test_Id) VALUES
 (1, 1), (1, 10), (1, 124), (1, 129), (1, 457), (1, 356), (2, 256), (2, 274), (2, 372), (2, 404), (3, 1), (3, 256), (3, 10), (3, 356),
 (5, 1), (5, 10), (5, 124), (5, 129), (5, 372), (5, 436), (8, 1), (8, 333), (8, 356), (8, 301);

INSERT INTO rates (Item_Type, Item_Id, City_Id, Rate) SELECT 'T', Id, 1, Rate FROM tests;
INSERT INTO rates (Item_Type, Item_Id, City_Id, Rate) SELECT 'T', Id, 2, Rate + 50 FROM tests;
INSERT INTO rates (Item_Type, Item_Id, City_Id, Rate) SELECT 'T', Id, 3, Rate FROM tests WHERE Id IN (1, 10, 256, 356, 372);
INSERT INTO rates (Item_Type, Item_Id, City_Id, Rate) SELECT 'P', Id, 1, Rate FROM packages;
INSERT INTO rates (Item_Type, Item_Id, City_Id, Rate) SELECT 'P', Id, 2, Rate + 100 FROM packages;

INSERT INTO conditions (Id, Condition_Name) VALUES (1, 'Diabetes'), (2, 'Thyroid'), (3, 'Heart Health'), (4, 'Arthritis'), (5, 'Anaemia');
INSERT INTO condition_tests (Condition_Id, Test_Id) VALUES
 (1, 256), (1, 274), (1, 372), (1, 404), (2, 457), (2, 459), (3, 10), (3, 358), (4, 2), (4, 29), (4, 44), (4, 436), (5, 1), (5, 333), (5, 235), (5, 483), (5, 244);

INSERT INTO users (Id, Name, Age, City, Email, Gender, Mobile, Password, Rec_State, Temp1, OTP, Modify_On) VALUES
 (1, 'Asha Rao', '30,Years', 'Pune', 'asha.rao@example.com', 'Female', '9876543210', 'asha123', 'I', 'Ms.', '', datetime('now','localtime')),
 (2, 'Neha Joshi', '32,Years', 'Pune', 'neha.joshi@example.com', 'Female', '9876543220', 'neha123', 'I', 'Ms.', '', datetime('now','localtime')),
 (3, 'Kiran Patil', '41,Years', 'Pune', 'kiran.patil@example.com', 'Male', '9876543221', 'kiran123', 'I', 'Mr.', '', datetime('now','localtime')),
 (4, 'Vikram Nair', '34,Years', 'Pune', 'vikram.nair@example.com', 'Male', '9876543266', 'vikram123', 'I', 'Mr.', '', datetime('now','localtime'));

INSERT INTO coupons (Id, Coupon, Usage_Type, Test_Discount, Package_Discount) VALUES (1, 'HEALTH10', 'multiple', 10, 10), (2, 'FIRST20', 'onetime', 20, 20),
 (3, 'CARE15', 'multiple', 15, 15);
INSERT INTO discounts (Id, City_Id, Category, Discount_Percent) VALUES (1, 1, 'Package', 5), (2, 1, 'Test', 0), (3, 2, 'Package', 0), (4, 2, 'Test', 0);
INSERT INTO delivery_charges (Id, City_Id, ThreshHoldAmt, DeliveryAmt) VALUES (1, 1, '1000', '100'), (2, 2, '800', '75');

INSERT INTO reports (test_id, Mobile, NAME, DATE, ReportTitle) VALUES
 ('R1001', '9876543210', 'Asha Rao', '05-11-2025', 'Complete Blood Count'),
 ('R1002', '9876543210', 'Asha Rao', '20-01-2026', 'Lipid Profile'),
 ('R2001', '9876543266', 'Vikram Nair', '12-12-2025', 'Thyroid Profile'),
 ('R2002', '9876543266', 'Vikram Nair', '03-02-2026', 'HbA1c');

INSERT INTO notifications (Id, Heading, Image, Date, "Desc", Author) VALUES
 (1, 'Free Home Sample Collection', 'home_collection.png', '01-02-2026', 'Home sample collection is free on orders above Rs 1000 in Pune.', 'Northwind Diagnostics'),
 (2, 'Monsoon Health Package', 'monsoon.png', '15-06-2026', 'Fever, dengue and typhoid tests together at a lower rate this monsoon.', 'Northwind Diagnostics');

-- one order awaiting a technician (centre 1's city) and one already allotted to technician 1
INSERT INTO orders (Id, Order_Id, User_Mobile, Sub_Total, Discount_Amount, Collection_Charges, Coupon, Total_Amount, Collection_Type, Collection_Address,
  Center_Id, City_Id, Date_Time, Date, Time, Status, Origin, Allocate_Status, Origin_Id, Technician, Rec_state, Modify_By, Modify_On, Temp, Temp4) VALUES
 (1, 'NW1001', '9876543210', '1350', '0', '0', '', '1350', 'H', 'Flat 4, Lane 5, Aundh, 411007', '', '1', datetime('now','localtime'),
  date('now','localtime','+1 day'), '09:30 AM', 'Pending', 'UserApp', 'Pending', '9876543210', '', 'I', 'asha.rao@example.com', datetime('now','localtime'), 'Asha Rao', 'U'),
 (2, 'NW1002', '9876500001', '1299', '0', '0', '', '1299', 'H', '12 MG Road, Camp, 411001', '', '1', datetime('now','localtime'),
  date('now','localtime','+1 day'), '11:00 AM', 'Pending', 'UserApp', 'Approved', '9876500001', '1', 'I', 'rohan.mehta@example.com', datetime('now','localtime'), 'Rohan Mehta', 'U');
INSERT INTO order_items (Order_Id, Item_Id, Item_Type, Patient_Name, Age, Gender, Mobile, Address, Rec_State, Rec_Operation, Rec_Count, Modify_By, Modify_On, Temp, Temp1, Temp2) VALUES
 ('NW1001', '10', 'T', 'Asha Rao', '30,Years', 'Female', '9876543210', 'Ms.', 'I', 'asha.rao@example.com', '0', 'asha.rao@example.com', datetime('now','localtime'), 'Lipid Profile', '650', 'P'),
 ('NW1001', '372', 'T', 'Asha Rao', '30,Years', 'Female', '9876543210', 'Ms.', 'I', 'asha.rao@example.com', '0', 'asha.rao@example.com', datetime('now','localtime'), 'HbA1c', '700', 'P'),
 ('NW1002', '2', 'P', 'Rohan Mehta', '45,Years', 'Male', '9876500001', 'Mr.', 'I', 'rohan.mehta@example.com', '0', 'rohan.mehta@example.com', datetime('now','localtime'), 'Diabetes Care', '999', 'P'),
 ('NW1002', '1', 'T', 'Rohan Mehta', '45,Years', 'Male', '9876500001', 'Mr.', 'I', 'rohan.mehta@example.com', '0', 'rohan.mehta@example.com', datetime('now','localtime'), 'Complete Blood Count', '300', 'P');
INSERT INTO payments (Order_Id, Payment_Amount, Mode, Reference, Status, Date, Rec_State, Rec_Operation, Modify_By, Modify_On) VALUES
 ('NW1001', '0', 'COD', '', 'Pending', date('now','localtime'), 'I', 'Insert', 'asha.rao@example.com', datetime('now','localtime')),
 ('NW1002', '0', 'COD', '', 'Pending', date('now','localtime'), 'I', 'Insert', 'pune.central@northwind.example', datetime('now','localtime'));

-- one order per staff test (H7): 101-102 await a technician, 103-106 are allotted to technician 1
WITH o(Id, Mobile, Total, Allot, Tech, Name, Email) AS (VALUES
 (101, '9811100101', '650', 'Pending', '', 'Kavya Iyer', 'kavya.iyer@example.com'), (102, '9811100102', '700', 'Pending', '', 'Farhan Ali', 'farhan.ali@example.com'),
 (103, '9811100103', '1299', 'Approved', '1', 'Meena Pillai', 'meena.pillai@example.com'), (104, '9811100104', '950', 'Approved', '1', 'Vikas Rane', 'vikas.rane@example.com'),
 (105, '9811100105', '700', 'Approved', '1', 'Leela Menon', 'leela.menon@example.com'), (106, '9811100106', '550', 'Approved', '1', 'Omkar Joshi', 'omkar.joshi@example.com'))
INSERT INTO orders (Id, Order_Id, User_Mobile, Sub_Total, Discount_Amount, Collection_Charges, Coupon, Total_Amount, Collection_Type, Collection_Address,
  Center_Id, City_Id, Date_Time, Date, Time, Status, Origin, Allocate_Status, Origin_Id, Technician, Rec_state, Modify_By, Modify_On, Temp, Temp4)
SELECT Id, 'NW' || (1000 + Id), Mobile, Total, '0', '0', '', Total, 'H', 'House ' || Id || ', Baner Road, Pune 411045', '', '1', datetime('now','localtime'),
  date('now','localtime','+1 day'), '10:00 AM', 'Pending', 'UserApp', Allot, Mobile, Tech, 'I', Email, datetime('now','localtime'), Name, 'U' FROM o;
WITH i(Id, Title, Name, Age, Gender, Item, Type, Item_Name, Price) AS (VALUES
 (101, 'Ms.', 'Kavya Iyer', '29,Years', 'Female', '10', 'T', 'Lipid Profile', '650'), (102, 'Mr.', 'Farhan Ali', '38,Years', 'Male', '372', 'T', 'HbA1c', '700'),
 (103, 'Mrs.', 'Meena Pillai', '52,Years', 'Female', '2', 'P', 'Diabetes Care', '999'), (103, 'Mrs.', 'Meena Pillai', '52,Years', 'Female', '1', 'T', 'Complete Blood Count', '300'),
 (104, 'Mr.', 'Vikas Rane', '44,Years', 'Male', '1', 'T', 'Complete Blood Count', '300'), (104, 'Mr.', 'Vikas Rane', '44,Years', 'Male', '10', 'T', 'Lipid Profile', '650'),
 (105, 'Ms.', 'Leela Menon', '35,Years', 'Female', '372', 'T', 'HbA1c', '700'), (106, 'Mr.', 'Omkar Joshi', '61,Years', 'Male', '457', 'T', 'Thyroid Profile (T3 T4 TSH)', '550'))
INSERT INTO order_items (Order_Id, Item_Id, Item_Type, Patient_Name, Age, Gender, Mobile, Address, Rec_State, Rec_Operation, Rec_Count, Modify_By, Modify_On, Temp, Temp1, Temp2)
SELECT o.Order_Id, Item, Type, Name, Age, Gender, o.User_Mobile, Title, 'I', o.Modify_By, '0', o.Modify_By, datetime('now','localtime'), Item_Name, Price, 'P'
FROM i JOIN orders o ON o.Id = i.Id;
INSERT INTO payments (Order_Id, Payment_Amount, Mode, Reference, Status, Date, Rec_State, Rec_Operation, Modify_By, Modify_On)
SELECT Order_Id, '0', 'COD', '', 'Pending', date('now','localtime'), 'I', 'Insert', Modify_By, datetime('now','localtime') FROM orders WHERE Id BETWEEN 101 AND 106;
-- a barcode the lab's registration system already holds
INSERT INTO lis_patients (Id, UHID, PName, Mobile, Gender, Age) VALUES (900001, 'UH900001', 'Seed Patient', '9811100199', 'Male', '40 Y 0 M 0 D');
INSERT INTO lis_visits (UHID, PName, BarcodeNo, TestIDs, CentreId) VALUES ('UH900001', 'Seed Patient', 'NWB0001', 'LT1', 'PNQ01');

INSERT INTO ffs_users (Id, Name, Phone_no, Email_Id, Designation, Password) VALUES
 (1, 'Meera Joshi', '9988776655', 'meera.joshi@northwind.example', 'Field Associate', 'ffs123'),
 (2, 'Karan Shah', '9988776656', 'karan.shah@northwind.example', 'Area Manager', 'ffs456'),
 (3, 'Nikhil Desai', '9988776657', 'nikhil.desai@northwind.example', 'Field Associate', 'ffs789');
INSERT INTO ffs_cities (Id, City, Created_By) VALUES (1, 'Pune', '2'), (2, 'Mumbai', '2'), (3, 'Nagpur', '2');
INSERT INTO doctors (Id, Name, City_Id, Speciality) VALUES
 (1, 'Anil Mehta', 1, 'Physician'), (2, 'Sneha Kulkarni', 1, 'Diabetologist'), (3, 'Rahul Verma', 2, 'Cardiologist'),
 (4, 'Farah Khan', 2, 'Gynaecologist'), (5, 'Vikram Singh', 3, 'Physician');
-- today's schedule for the associate (pending, so it can still be edited) and an approved one from yesterday
INSERT INTO schedules (User_Id, Schedule_date, Number_of_doctors, City, City_Id, Email, Status) VALUES
 ('1', strftime('%d-%m-%Y', 'now', 'localtime'), '3', 'Pune', '1', 'meera.joshi@northwind.example', 'p'),
 ('1', strftime('%d-%m-%Y', 'now', 'localtime', '-1 day'), '2', 'Mumbai', '2', 'meera.joshi@northwind.example', 'A');
