/*
 * Animates a form's size toward a target in fixed steps while keeping its bottom edge on the
 * bottom of the primary screen whenever the height changes. TransformSize starts a worker thread
 * that at once marshals the work back to the form's UI thread with Invoke. The animation loop
 * therefore always runs on the UI thread, and the worker waits until it ends.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Diagnostics;

namespace BRARIMEX.WonderPrez.Classes
{
    static class FormTransform
    {
        private delegate void RunTransformationDelegate(Object paramaters);

        public static void TransformSize(Form frm, int newWidth, int newHeight)
        {
            TransformSize(frm, new Size(newWidth, newHeight));
        }

        public static void TransformSize(Form frm, Size newSize)
        {
            var operation = new ParameterizedThreadStart(RunTransformation);
            var t = new Thread(operation);
            t.Start(new object[] { frm, newSize });
        }

        private static void RunTransformation(Object parameters)
        {
            var frm = (Form)((object[])parameters)[0];
            // On the worker thread this re-enters itself through Invoke; on the UI thread it runs
            // the loop below.
            if (frm.InvokeRequired)
            {
                var d = new RunTransformationDelegate(RunTransformation);
                frm.Invoke(d, new object[] { parameters });
            }
            else
            {
                // frameLength is a hundredth of a second in Stopwatch ticks. Because nextTime
                // starts at 0, the first step runs at once, and later steps spin with continue
                // until about 10 ms have passed.
                var frameLength = (long)(Stopwatch.Frequency / 100.0);
                var nextTime = 0L;
                var desiredSize = (Size)((object[])parameters)[1];
                var stepX = frm.Width < desiredSize.Width ? 1 : -1;
                var stepY = frm.Height < desiredSize.Height ? 1 : -1;

                // Horizontal steps are 1.274 times the vertical ones: 20 * 1.274 = 25.48,
                // truncated to 25 (or -25 when shrinking), against 20 for height.
                var step = (int)(20 * stepX * 1.274f);
                var stepV = 20 * stepY;

                var IsWidthOff = IsWidthOffFunction(frm.Width, desiredSize.Width, step);
                var IsHeightOff = IsHeightOffFunction(frm.Height, desiredSize.Height, stepV);

                while (IsWidthOff || IsHeightOff)
                {
                    var currentStepTime = Stopwatch.GetTimestamp();
                    if (currentStepTime < nextTime + frameLength)
                        continue;
                    if (IsWidthOff)
                        frm.Width += step;
                    if (IsHeightOff)
                    {
                        frm.Height += stepV;
                        // Moving Top after each height change keeps the bottom edge pinned to the
                        // primary screen's bottom.
                        frm.Top = Screen.PrimaryScreen.Bounds.Height - frm.Height;
                    }
                    

                    IsWidthOff = IsWidthOffFunction(frm.Width, desiredSize.Width, step);
                    IsHeightOff = IsHeightOffFunction(frm.Height, desiredSize.Height, stepV);
                    // DoEvents lets the form repaint between steps while this loop holds the UI
                    // thread.
                    Application.DoEvents();
                    nextTime = Stopwatch.GetTimestamp();
                }


            }
        }

        /// <summary>
        /// Stepping continues while the gap exceeds |step * 1.274| and the target still lies ahead.
        /// Growing from 300 to 400 with step 25 gives 325, 350, 375; the remaining gap of 25 is
        /// under 31.85, so it stops there. Height likewise stops within 20 px.
        /// </summary>
        private static bool IsWidthOffFunction(int currentWidth, int targetWidth, int step)
        {
            return Math.Abs(currentWidth - targetWidth) > Math.Abs((step * 1.274f)) && ((step > 0 && currentWidth < targetWidth) || (step < 0 && currentWidth > targetWidth));
        }

        private static bool IsHeightOffFunction(int currentHeight, int targetHeight, int step)
        {
            return Math.Abs(currentHeight - targetHeight) > Math.Abs(step) && ((step > 0 && currentHeight < targetHeight) || (step < 0 && currentHeight > targetHeight));
        }
    }
}
