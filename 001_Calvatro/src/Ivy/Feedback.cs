/*
 * Builds a feedback form: a date picker, a category picker with two choices, Yes/No questions with
 * switches, and a Submit button. The constructor creates the controls and places a chosen subset
 * of them into one vertical StackLayout, which becomes the page content. A slider's ValueChanged
 * handler recolors the labels q31, q32 and q33 so that one of them stands out by the slider value.
 * A separate method pushes a Cart page onto the navigation stack.
 */
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class Feedback : ContentPage
    {
        Picker collection;
        Label lbl_date;
        Label lbl_feed;
        DatePicker dte_pkr;
        Entry feed_for_entr;
        Picker picker_categor;
        /// <summary>
        /// qN labels hold the text of question N, and qNM labels hold the answer captions for that
        /// question.
        /// </summary>
        Label q1, q11, q12;
        Label q2, q21, q22;
        Label q3, q31, q32, q33;
        Label q4, q41, q42;
        Label q5, q51, q52;
        Label q6, q61, q62;
        Label q7, q71, q72;
        Label q8, q81, q82;
        Label q9, q91, q92;
        Label q10, q101, q102;
        /// <summary>
        /// s1 and s2 share the question 1 row with its Yes and No captions; s3 and s4 each take one
        /// row under question 2.
        /// </summary>
        Switch s1, s2, s3, s4, s5, s6, s7;
        Slider slider;
        public Feedback()
        {
            this.Title = "Feedback";

            lbl_date = new Label { Margin = new Thickness(0, 10, 0, 0), Text = "Date of sample" };
            lbl_feed = new Label { Margin = new Thickness(0, 10, 0, 0), Text = "Feedback for" };

            dte_pkr = new DatePicker() { HorizontalOptions = LayoutOptions.FillAndExpand };

            // Starts with nothing selected, so the Title shows as a prompt until one of the two
            // items below is picked.
            picker_categor = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = "Select a category", BackgroundColor = Color.Transparent };
            picker_categor.Items.Add("Home sample collection");
            picker_categor.Items.Add("Collection Centre");

 //1
            q1 = new Label { Text = "1. Was it convenient to reach the sample collection center?" };
            q11 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q12 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
//2
            q2 = new Label { Text = "2. Were the basic sample collection/ hygiene practices followed during sample collection?" }; 
            q21 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q22 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
//3
            q3 = new Label { Text = "3. Were you promptly addressed by the reception staff?" }; 
            q31 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q32 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
            // q33 carries the caption Yes like q31; together with q32, these are the three labels
            // the slider recolors.
            q33 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
//4
            q4 = new Label { Text = "4. Was the waiting period between registration and sample collection less than 15 minutes?" }; 
            q41 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q42 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
//5
            q5 = new Label { Text = "5. Was the conduct of the lab staff professional?" }; 
            q51 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q52 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
//6
            q6 = new Label { Text = "6. Did you get the reports in defined turnaround time?" }; 
            q61 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q62 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
//7
            q7 = new Label { Text = "7. Was the printed report complete & easy to understand?" }; 
            q71 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q72 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
//8
            q8 = new Label { Text = "8. Would you like to recommend CRESTLINE services to others?" }; 
            q81 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q82 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
//9
            q9 = new Label { Text = "9. How would you rate your overall experience with Crestline Labs?" }; 
            q91 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q92 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };
 //10
            q10 = new Label { Text = "10. What service related improvements would you recommend?" };
            q101 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "Yes" };
            q102 = new Label { Margin = new Thickness(0, 7, 0, 0), Text = "No" };

            s1 = new Switch { };
            s2 = new Switch { };
            s3 = new Switch { };
            s4 = new Switch { };
            s5 = new Switch { };
            s6 = new Switch { };
            s7 = new Switch { };
            // Ranges from 0 to 10 and starts at 0; the subscription below makes every later value
            // change run Slider_ValueChanged.
            slider = new Slider { HorizontalOptions= LayoutOptions.FillAndExpand, Minimum = 0, Maximum = 10, Value = 0, HeightRequest = 30 };
            slider.ValueChanged += Slider_ValueChanged;

            Button d = new Button() { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#f0ad4e"), TextColor = Color.White, Text = "Submit" };

            // Each horizontal row puts a control beside its caption; Thickness gives left, top,
            // right and bottom padding.
            StackLayout st = new StackLayout { Padding = new Thickness(0, 5, 0, 10), Orientation = StackOrientation.Horizontal, Children = { lbl_date, dte_pkr } };
            StackLayout st1 = new StackLayout { Padding = new Thickness(0, 10, 0, 10), Orientation = StackOrientation.Horizontal, Children = { picker_categor } };
            // Question 1 row: s1 beside Yes, then s2 beside No, so each switch reads as the toggle
            // for the caption after it.
            StackLayout s = new StackLayout { Padding = new Thickness(0, 10, 0, 10), Orientation = StackOrientation.Horizontal, Children = { s1, q11, s2, q12 } };
            StackLayout t = new StackLayout { Padding = new Thickness(0, 5, 0, 10), Orientation = StackOrientation.Horizontal, Children = { s3, q21 } };
            StackLayout x = new StackLayout { Padding = new Thickness(0, 5, 0, 10), Orientation = StackOrientation.Horizontal, Children = { s4, q22 } };
            // The question 3 row shows the q33 and q32 captions with no switches.
            StackLayout as_ = new StackLayout { Padding = new Thickness(0, 5, 0, 10), Orientation = StackOrientation.Horizontal, Children = {q33,  q32 } };
            StackLayout rt = new StackLayout { Orientation = StackOrientation.Horizontal,  };
            collection = new Picker();

            // The order of Children is the on-screen order from top to bottom: date row, category
            // row, questions 1 to 3 with their rows, an empty row, and Submit last.
            StackLayout x1 = new StackLayout { Padding = new Thickness(20, 20, 20, 0),
                                              Children = {
                 st, st1, q1, s, q2, t,x, q3, as_,rt, d 
                 }
            };

            this.Content = x1;

        }

        /// <summary>
        /// Highlights one of q31, q32 and q33 and grays the other two. A value above 7 makes q31
        /// green, a value from 4 up to but not including 7 makes q32 BlueViolet, and a value below
        /// 3 makes q33 red. A value such as 3.5, or exactly 7, matches no branch, so the colors
        /// from the previous change stay. Example: moving to 8.2 turns q31 green; moving then to 5
        /// turns q32 BlueViolet and q31 gray.
        /// </summary>
        private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {

            if(slider.Value > 7)
            {
                q31.TextColor = Color.Green;
                q32.TextColor = Color.LightGray;
                q33.TextColor = Color.LightGray;
            }
            else
            { 
                if(slider.Value < 7 && slider.Value >= 4)
                {
                    q32.TextColor = Color.BlueViolet;
                    q31.TextColor = Color.LightGray; q33.TextColor = Color.LightGray;

                }
                else
                {
                    if(slider.Value < 3)
                    { q33.TextColor = Color.Red;
                        q32.TextColor = Color.LightGray; q31.TextColor = Color.LightGray;
                    }
                }
            }

        }

        /// <summary>
        /// The task that PushAsync returns is not awaited, so this method returns before the page
        /// transition finishes.
        /// </summary>
        void root()
        {
            Navigation.PushAsync(new Cart());
        }

    }
}
