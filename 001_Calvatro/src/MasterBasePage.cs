/*
 * Builds the app's root master-detail screen, choosing one of four menu pages and the first detail
 * page from the constructor's indic string. For the role fallback it reads the Local_User table
 * from Polo.db3 through the platform database service. Each branch wires exactly one menu's
 * ItemSelected to its matching handler. Those handlers swap the detail page for a fresh instance
 * of the chosen item's type and close the menu.
 */
using System;
using Xamarin.Forms;

namespace Calvatro
{
    public class MasterBasePage :MasterDetailPage
    {
        /// <summary>
        /// All four menus are built in every constructor call, but only the one assigned to Master
        /// gets a selection handler.
        /// </summary>
        MasterList_Judge masterList_Judge;
        MasterList_Member masterList_Member;
        MasterList_Guest masterList_Guest;
        MasterList_Member_ffs masterList_member_ffs;

        /// <summary>
        /// "1" and "2" give the member menu, "11" the ffs menu, anything containing "N," a
        /// notification, and "3" the guest menu. Any other value reads the role from Local_User
        /// (P member, J judge, anything else guest).
        /// </summary>
        public MasterBasePage(String indic)
        {
            

            // Resolved once and used both for the notification table drop and for the Local_User
            // read.
            iMyInterface iMyDB = DependencyService.Get<iMyInterface>();

            masterList_Judge = new MasterList_Judge();
            masterList_Guest = new MasterList_Guest();
            masterList_Member = new MasterList_Member();
            masterList_member_ffs = new MasterList_Member_ffs();

            if (indic == "1")
            {
                Master = masterList_Member;
                Detail = new NavigationPage(new Ivy.Home());
                masterList_Member.ListView.ItemSelected += OnItemSelected_mem;
            }

            else if (indic == "11")
            {
                Master = masterList_member_ffs;
                Detail = new NavigationPage(new IxteZo.Home());
                masterList_member_ffs.ListView.ItemSelected += OnItemSelected_mem1;

            }
            else if (indic.Contains("N,"))
            {
                // The notification table is dropped before the detail page opens.
                // Notification_detail gets only the text between the first and second comma, so
                // "N,42,x" passes "42".
                iMyDB.db_non_query(@"Polo.db3", "DROP TABLE  tb_notification");
                Master = masterList_Member;
                Detail = new NavigationPage(new Calvatro.Polo.Notification_detail(indic.Split(',')[1]));
                masterList_Member.ListView.ItemSelected += OnItemSelected_mem;
            }
            else if (indic == "2")
            {
                Master = masterList_Member;
                Detail = new NavigationPage(new Ivy.Home());
                masterList_Member.ListView.ItemSelected += OnItemSelected_mem;
            }
            else if (indic == "3")
            {
                Master = masterList_Guest;
                Detail = new NavigationPage(new Ivy.Home());
                masterList_Guest.ListView.ItemSelected += OnItemSelected_guest;
            }
            else
            {
                // Starts at "0" and is overwritten by each row whose User_Type is P, J or G, so
                // the last such row wins.
                var strmstatus = "0";

                String strqueryUserdata = "Select * from Local_User";
                String res = iMyDB.db_data_reader_with_column(@"Polo.db3", strqueryUserdata);

                // The reader returns rows joined by "~R~" and columns by "#C#", with row 0 holding
                // the column names.
                var mystring = res.Split(new String[] { "~R~" }, StringSplitOptions.None);
                String[] arr_header = mystring[0].Split(new String[] { "#C#" }, StringSplitOptions.None);

                // Rows run from 1 to Length-2, skipping the header and the last segment.
                // "H~R~a~R~" splits into three parts and yields one data row.
                for (var i = 1; i <= mystring.Length - 2; i++)
                {
                    var str2 = mystring[i].Split(new String[] { "#C#" }, StringSplitOptions.None);

                    // The last header column is never compared, so a User_Type placed in the final
                    // column is not found.
                    for (var j = 0; j <= arr_header.Length - 1 - 1; j++)
                    {
                        if (arr_header[j] == "User_Type")
                        {
                            if (str2[j] == "P")
                            {
                                strmstatus = "P";
                            }
                            else if (str2[j] == "J")
                            {
                                strmstatus = "J";
                            }
                            else if (str2[j] == "G")
                            {
                                strmstatus = "G";
                            }
                        }
                    }
                }

                var indic1 = indic.Split('#');

                // When no row gives P or J (strmstatus "G", or "0" as for the Local_User that
                // page_OTP writes with no User_Type), the guest menu is shown.
                if (strmstatus == "P")
                {
                    Master = masterList_Member;
                    Detail = new NavigationPage(new Ivy.Home());
                    masterList_Member.ListView.ItemSelected += OnItemSelected_mem;
                }
                else if (strmstatus == "J")
                {
                    Master = masterList_Judge;
                    Detail = new NavigationPage(new Ivy.Home());
                    masterList_Judge.ListView.ItemSelected += OnItemSelected_judge;
                }
                else
                {
                    Master = masterList_Guest;
                    Detail = new NavigationPage(new Ivy.Home());
                    masterList_Guest.ListView.ItemSelected += OnItemSelected_guest;
                }


            }
        }

        /// <summary>
        /// The null check matters because clearing SelectedItem below raises ItemSelected again
        /// with a null item. TargetType must have a public parameterless constructor, or
        /// Activator.CreateInstance throws.
        /// </summary>
        void OnItemSelected_mem(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                // Clearing the selection lets the same menu entry be tapped again, and each tap
                // builds a new page.
                masterList_Member.ListView.SelectedItem = null;
                 // Closes the slide-out menu so the new detail page is visible.
                 IsPresented = false;
            }
        }

        /// <summary>
        /// Same flow as the member handler, but it clears the selection on the ffs menu that the
        /// "11" branch attaches.
        /// </summary>
        void OnItemSelected_mem1(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {

                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                masterList_member_ffs.ListView.SelectedItem = null;
                IsPresented = false;
            }
        }

        void OnItemSelected_judge(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                masterList_Judge.ListView.SelectedItem = null;
                 IsPresented = false;
            }
        }

        void OnItemSelected_guest(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                masterList_Guest.ListView.SelectedItem = null;
                 IsPresented = false;
            }
        }
    }
}
