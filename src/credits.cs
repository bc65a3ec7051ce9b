/*
 * Shows a scrolling credits screen on a near-opaque full-screen panel holding a title and two
 * labels that take turns as pages. display builds the widgets, loads page 0 and sets displaying.
 * scroll is called repeatedly. It eases the current label upward while keeping the other one
 * exactly a screen height above it, and once a page has been up for five seconds it advances count
 * and loads the next page into the other label. scroll returns true once count reaches 8, and
 * close tears the widgets down. All state is static and shared between these calls.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Environment;

namespace MusicMatrix
{
    public static class credits
    {
        /// <summary>
        /// Non-null only between display and close. close checks this field, so calling it twice,
        /// or before display, does nothing.
        /// </summary>
        public static Panel		background = null;

        public const int MAX_LABELS = 2;						// We will have two labels, one to display whilst the other is moved.
        public static float                scrollYPos = 0;

        public static int count = 0;
        public static float startTime = 0.0f;

        public static ListPanelItem lItem;
        public static ListPanel lPanel;

        public static bool		displaying = false;

        public static Panel panel;
        public static Label title;

        public static float lastTimeMs = 0.0f;
        public static float actualValue = 0.0f;

        public static creditLabelInfo[] labelInfo;

        /// <summary>
        /// Displays the credits on the UI.  Start with the label off screen and then scroll it up.
        /// </summary>
        /// <param name="UIScene"></param>
        public static void display(ref Scene UIScene)
        {
            // Full screen Pane
            background = new Panel();
            background.SetPosition(0, 0);
            background.Width = Globals.actualScreenWidth;
            background.Height = Globals.actualScreenHeight;
            background.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.9f);
            UIScene.RootWidget.AddChildLast(background);

            // Title
            title = new Label();
            title.SetPosition(Globals.actualScreenWidth / 20, Globals.actualScreenHeight / 20);
            title.SetSize(Globals.actualScreenWidth, Globals.actualScreenHeight / 4);
            title.VerticalAlignment = VerticalAlignment.Top;
            title.HorizontalAlignment = HorizontalAlignment.Left;
            title.TextColor = new UIColor(1, 1, 1, 1);
            title.Font.Size = 30;

            background.AddChildLast(title);

            // Each creditLabelInfo supplies the label that is configured here.
            labelInfo = new creditLabelInfo[MAX_LABELS];

            for (int i = 0; i < MAX_LABELS; ++i)
            {
                labelInfo[i] = new creditLabelInfo();

                Label l = labelInfo[i].label;

                l.VerticalAlignment = VerticalAlignment.Top;
                l.HorizontalAlignment = HorizontalAlignment.Center;
                // Idle labels sit far below the screen with empty text until setText moves them
                // into place.
                l.SetPosition(0, Globals.actualScreenHeight  * 2);
                l.SetSize(Globals.actualScreenWidth * 0.75f, 544);
                l.TextColor = new UIColor(0.0f, 0.5f, 1.0f, 1);
                l.Font.Size = 24;
                l.Text = "";

                background.AddChildLast(l);

            }


            background.AddChildLast(title);


            actualValue = Globals.actualScreenHeight;


            title.Text = "Beats\nTrellis\n\nCredits:\n";
            // Page 0 goes into label 0, and the five-second page timer starts.
            count = 0;
            setText(count);



            displaying = true;

            // Seeds the previous-frame time used by the first scroll call.
            lastTimeMs = Globals.playInfo.stopwatch.ElapsedMilliseconds;
        }

        public static void setText(int index)
        {
            // The low bit picks the label, so even pages use label 0 and odd pages use label 1.
            // For example, page 3 uses label 1, while page 2 still sits in label 0 and scrolls
            // away.
            int i = index & 0x01;

            // Restarts the five-second timer that scroll checks before moving to the next page.
            startTime = Globals.playInfo.stopwatch.ElapsedMilliseconds;

            Label l = labelInfo[ i ].label;

            // The label starts at the bottom edge of the screen, matching YOffset below, and
            // scroll then draws it upward.
            l.SetPosition(Globals.actualScreenWidth / 8, Globals.actualScreenHeight);

            // status marks this label as the live page waiting for its timeout. scroll clears it
            // so each page advances only once.
            labelInfo[i].status = true;
            labelInfo[i].YOffset = Globals.actualScreenHeight;
            // Labels are reused for every other page, so the old text is cleared first. Indexes
            // above 6 match no branch and stay blank.
            l.Text = "";

            if (index == 0)
            {


		        l.Text += "\n\n\nNorthwind Interactive Labs\nResearch and Development\n\n";
		        l.Text += "Programming:\n";
		        l.Text += "Edward Harper\nClara Westbrook\nPeter Lowell\n";
		        l.Text += "\nGraphics:\nHugo Frost\n\n";
		        l.Text += "Audio:\nEdward Harper\n\n";
		        l.Text += "Project Manager:\nSam Whitfield";

    			return;
            }
            else
            {
                if (index == 1)
                {
                    l.Text += "\nAdditional Support:\nRobert Crane\nArjun Mehta\nTom Ashby\n";
                    l.Text += "\nDesign:\nEdward Harper\nPeter Lowell\nHugo Frost\nColin Drake\nLaura Finch\nBen Hollis\nVictor Marlow\n\n";
                    l.Text += "VP Northwind Research and Development:\nHenry Calder\n\n";
                    l.Text += "Special Thanks:\nAll family and friends";
                    return;
                }
                else
                {
                    if (index == 2)
                    {
                        l.Text += "\n\nNorthwind First Party Quality Assurance:\n\n";
                        l.Text += "Director of First Party Quality Assurance Europe:\nGreg Thornton\n\n";
                        l.Text += "Department Assistant:\nEmma Lister\n\n";
                        l.Text += "Planning and Release Supervisor:\nKevin Marsh\n\n";
                        l.Text += "Senior Planning and Release Coordinator:\nOwen Grady\n\n";
                        l.Text += "Planning and Release Coordinators:\nIan Pryce\nSarah Benning\nDean Foster";
                        
                        return;
                    }
                    else
                    {
                        if (index == 3)
                        {
                            l.Text += "\n\n\nTest Operations:\n\nSenior Test Manager:\nRoss Whitaker\n\n";
                            l.Text += "Senior Localisation Test Manager:\nHelen Cross\n\n";
                            l.Text += "Functionality Testing Supervisor:\nGavin Rowe\n\n";
                            l.Text += "Functionality Testing Lead:\nCarl Dunmore\n\n";
                            l.Text += "Functionality Senior Tester:\nNigel Bramley";

                            return;
                        }
                        else
                        {
                            if (index == 4)
                            {
                                l.Text += "\n\nFunctionality Testers:\nLucas Penrose, Fred Oakley, Martin Coles, Felix Norris\n\n";
                                l.Text += "Technical Team Supervisor:\nRoger Stamp\n\n";
                                l.Text += "TRC Testing Lead:\nKieran Ballard\nJack Holt\n\n";
                                l.Text += "TRC Testers:\nOscar Reid, Neville Pike\nGraham Lowe, Harvey Blake\nLeon Farrow, Tony Vance\nStuart Lamb, Philip Yates\n";
                                l.Text += "Eric Sutton, Curtis Hayward\nWesley Boyd, Ray Kendall\nDeclan Fairbairn";

                                return;
                            }
                            else
                            {
                                if (index == 5)
                                {
                                    l.Text += "\n\nSupport Services Manager:\nNorman Pratt\n\nSupport Services Supervisor:\nTerry Webb\n\nSupport Translators:\nYuki Tanabe, Ewan Stirling\n\nPrincipal Support Operative:\nJordan Mills\n\nSenior Support Operatives:\nAaron Peel, Glen Ryder\n\nSupport Operatives:\n\tNathan Cole, Reece Barton, Liam Garner";
                                    return;
                                }
                                else
                                {
                                    if (index == 6)
                                    {
                                        l.Text += "\n\n\nNetworked Products Planning and Development:\n\n";
                                        l.Text += "Vice President:\nVikram Rao\n\n";
                                        l.Text += "Business Development Director:\nBernard Hughes\n\n";
                                        l.Text += "Business Development Manager:\nImran Qureshi\n\n";
                                        l.Text += "Senior Manager Product Planning - Portable:\nClive Morton\n\n";
                                        l.Text += "Producer:\nMarco Bellini";
                                    }
                                }
                            }
                        }
                    }


                }
            }
        }



        public static bool scroll()
        {
            // A closed or never-opened credits screen reports true, the same as finished, so
            // callers stop either way.
            if (!displaying) return true;

            float currentMs = lastTimeMs;
            float nextMs = Globals.playInfo.stopwatch.ElapsedMilliseconds;
            lastTimeMs = nextMs;

            float elapsedMs = nextMs - currentMs;

            int i = count & 0x01;

            // Move non current one up.  We only support 2 labels
            labelInfo[1 - i].YOffset = labelInfo[i].YOffset - Globals.actualScreenHeight;

            // The offset shrinks by 5% per call, so it approaches zero without reaching it. The
            // speed depends on how often scroll is called, not on elapsed time. Starting at 544,
            // about 20 calls leave roughly 195.
            labelInfo[i].YOffset *= 0.95f;

            // Half the gap between the two screen-height values is added to both labels to shift
            // them vertically. For example, 600 and 544 give 28.
            float centreOffset = Globals.actualScreenHeight - Globals.screenHeight;
            centreOffset /= 2;

            labelInfo[i].label.Y = (int)(labelInfo[i].YOffset + centreOffset);
            

            labelInfo[1 - i].label.Y = (int)(labelInfo[1 - i].YOffset + centreOffset);
            float elapsedTime = Globals.playInfo.stopwatch.ElapsedMilliseconds - startTime;

            // Once the timeout fires, status is cleared, so after the final page no label has
            // status set and count is not advanced again.
            if ((elapsedTime >= 5000) && (labelInfo[i].status == true))
            {
                labelInfo[i].status = false;
                count++;

                // Pages 0 to 7 have each had their five seconds at this point. Page 7 is blank, so
                // page 6 scrolls off before the credits finish.
                if (count == 8)       // Finished the names
                {
                    return true;
                }

                setText(count);
            }

            return false;

        }

        /// <summary>
        /// Removes the panel from the scene and disposes both page labels.
        /// </summary>
        public static void close(ref Scene UIScene)
        {
            if (background != null)
            {
                UIScene.RootWidget.RemoveChild(background);

                for (int i = 0; i < MAX_LABELS; ++i)
                {
                    labelInfo[i].label.Dispose();
                }

                // Touch input gathered while the credits were up is discarded rather than handled
                // afterwards.
                Globals.playInfo.touchDataList.Clear();

                background = null;

                // Clearing this flag makes later scroll calls return true straight away.
                displaying = false;
            }

        }


    }
}
