/*
 * Draws an editable curve of four draggable handles over a background image, with scale labels on
 * the left and bottom, and keeps each handle's pixel position in step with an integer X/Y value
 * from 0 to 120. The constructor builds pens, images and labels and picks the main device. The
 * first render sizes everything from ActualWidth/ActualHeight and places the handles from that
 * device's AGC_Datas for the current channel. Mouse down hit-tests a handle; each later move
 * repositions it through ModifyRange, LimitRange and GetCurID and raises onAgcDragMoveEvent with
 * the new values, and mouse up ends the drag. xID and yID are shared scratch fields that the
 * conversion methods overwrite.
 */
using LanleVio.Util;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LanleVio.common
{
    public class AgcUserControl: Control
    {
        /// <summary>
        /// The arguments are the dragged handle's index and its X and Y values, read after clamping
        /// and neighbour ordering.
        /// </summary>
        public delegate void AgcDragMove(int index, int xID, int yID);

        public event AgcDragMove onAgcDragMoveEvent;

        /// <summary>
        /// HOR and VER choose the axis in GetCurID and GetPositionFromId, and they also index the
        /// two-element {x, y} array returned by Get_Point_Value.
        /// </summary>
        public const int HOR = 0;
        public const int VER = 1;

        public int[] AGC_DEFx = new int[7] { 0, 30, 60, 90, 60, 75, 90 };
        public int[] AGC_DEFy = new int[7] { 0, 30, 60, 90, 60, 75, 90 };
        /// <summary>
        /// Both value axes run from 0 to these totals; wMoveStep and hMoveStep divide them by the
        /// plot's pixel extent.
        /// </summary>
        public int maxTotalx = 120;
        public int maxTotaly = 120;
        public int maxImg = 4;
        /// <summary>
        /// These hold the last converted values and are overwritten by every GetCurID,
        /// GetPositionFromId and Get_Point_Value call, so read them right after the call that set
        /// them.
        /// </summary>
        public int xID;
        public int yID;
        /// <summary>
        /// The left labels are drawn from top to bottom, one every hTextStep pixels; the first
        /// bottom label is empty, so the bottom scale starts one step in.
        /// </summary>
        public string[] strLeftMark = new string[9] { "  20", "  5", " -10", " -25", " -40"," -55", " -70", " -85" ,"-100"};
        public static string[] strDownMark = new string[9] { "", "-85", " -70", " -55", " -40", " -25", " -10", "   5", "  20" };

        /// <summary>
        /// One culture is shared by every FormattedText the control builds.
        /// </summary>
        private static readonly CultureInfo CIR = CultureInfo.CurrentCulture;
        /// <summary>
        /// Each entry is one handle's top-left corner. LocParam is a class, so changes made through
        /// a local alias in ModifyRange or LimitRange move the handle itself.
        /// </summary>
        public LocParam[] locParam;

        public int[] LBParams=new int[7] { 0, 30, 60, 90, 60, 75, 90 };
        public int[] TBParams = new int[8] ;
        public int btnWidth = 30;
        /// <summary>
        /// LeftTexts are drawn as the left scale. downTexts are only measured, to get
        /// maxDownTHeight, because OnRender builds fresh text for the bottom scale.
        /// </summary>
        FormattedText[] LeftTexts;
        FormattedText[] downTexts;
        public int curIndex = -1;

        Point downPoint;
        Point movePoint;
        Point delPoint;
        Point RoundPoint;
        public double radius;
        public double hTextStep;
        public double wTextStep;
        public double textSize;
        /// <summary>
        /// These are value units per pixel: a pixel offset times the step gives a value, and a
        /// value divided by the step gives pixels.
        /// </summary>
        public double hMoveStep;
        public double wMoveStep;
        /// <summary>
        /// These margins only grow, because CalMaxValue never lowers them and nothing resets them.
        /// </summary>
        public double maxLeftTWidth;
        public double maxDownTHeight;
        public double roundLeftEdge;
        public double roundBottomEdge;
        public double roundRightEdge;
        public double roundTopEdge;
        /// <summary>
        /// imgSize is the side of a handle's square in pixels; a handle's left and top sit
        /// imgSize/2 before the point its value refers to.
        /// </summary>
        public double imgSize;
        public double realWidth;
        public double limitHeight;
        private Pen whitePen;
        private Pen yellowPen;
        private Pen grayPen;
        private Pen linePen;
        SolidColorBrush grayBrush;
        SolidColorBrush blueBrush;
        private BitmapImage source;
        /// <summary>
        /// btnRects are where the handle images are drawn, rebuilt by GetPositionFromId and
        /// ModifyRange.
        /// </summary>
        BitmapImage[] btnSources;
        Rect[] btnRects; 
        /// <summary>
        /// This flag gates the one-time layout in initParam. It is only ever set to false, so the
        /// geometry stays fixed at the size seen on the first render.
        /// </summary>
        private bool first = true;
        private bool drag;
        private DeviceManager devManager;
        /// <summary>
        /// The device is chosen once, from the DeviceManager singleton's curDevPos, and supplies
        /// the handles' starting values at first layout.
        /// </summary>
        private readonly bean.Device device;
 
 
        /// <summary>
        /// initData runs before the device is fetched; the device is first needed when OnRender
        /// calls initParam.
        /// </summary>
        public  AgcUserControl()
        {
            initData();
            devManager = DeviceManager.getInstance();
            device = devManager.GetMainDev(devManager.curDevPos);            
        }
 

        /// <summary>
        /// Creates the pens, brushes, background image, one empty LocParam per handle and the label
        /// texts at a provisional size of 3. initParam applies the real font size once the control
        /// has a size.
        /// </summary>
        public void initData()
        {
            whitePen = new Pen();
            yellowPen = new Pen(); 
            grayPen = new Pen();
            linePen = new Pen();
            linePen.Brush = new SolidColorBrush(Colors.White);
            grayBrush= new SolidColorBrush(Colors.Gray);
            blueBrush = new SolidColorBrush(Colors.Blue);
            downPoint = new Point();
            movePoint = new Point();
            delPoint = new Point();
            RoundPoint = new Point();
            btnRects = new Rect[maxImg];
          
            yellowPen.Thickness = 1;
            yellowPen.Brush = new SolidColorBrush(Colors.Yellow);

            radius = 10;
            source = new BitmapImage();
            source.BeginInit(); 
            source.UriSource = new Uri("pack://application:,,,/Resources/dynBK.png", UriKind.RelativeOrAbsolute);
            source.EndInit();

            btnSources = new BitmapImage[maxImg];
         
            locParam = new LocParam[maxImg];
          
            for (int i = 0; i < maxImg; i++)
            {
                locParam[i] = new LocParam();
            }
            // These arrays are sized from the mark arrays, so index i names the same label in
            // both.
            LeftTexts = new FormattedText[strLeftMark.Length];
            downTexts = new FormattedText[strDownMark.Length];

            for (int i = 0; i < strLeftMark.Length; i++)
            {
                LeftTexts[i] = new FormattedText
                          (
                          strLeftMark[i],
                          CIR,
                          FlowDirection.LeftToRight,
                          new Typeface("Verdana"),
                          3,
                          Brushes.White
                          );
            }
            for (int i = 0; i < strDownMark.Length; i++)
            {
                downTexts[i] = new FormattedText
                         (
                         strLeftMark[i],
                         CIR,
                         FlowDirection.LeftToRight,
                         new Typeface("Verdana"),
                         3,
                         Brushes.White
                         );
            }
     

        }

        /// <summary>
        /// Rebuilds the resources and reruns initParam. After the first render `first` is already
        /// false, so the one-time layout block is skipped.
        /// </summary>
        public void init()
        {
            initData();
            initParam();
        }

        /// <summary>
        /// Scales text and handles with the control: for 400x300, textSize = 700 × 0.028 = 19.6 and
        /// imgSize = 700 × 0.07 = 49. It runs on every OnRender, so font sizes follow the current
        /// size while the layout below is fixed once.
        /// </summary>
        public void initParam()
        {
            textSize = (this.ActualWidth + this.ActualHeight) * 0.028;
            imgSize = (this.ActualWidth + this.ActualHeight) * 0.07;
            for (int i = 0; i < LeftTexts.Length; i++)
            {
                LeftTexts[i].SetFontSize(textSize);
                CalMaxValue(ref maxLeftTWidth, LeftTexts[i].Width);
            }
            for (int i = 0; i < downTexts.Length; i++)
            {
                downTexts[i].SetFontSize(textSize);
                CalMaxValue(ref maxDownTHeight, downTexts[i].Height);
            }
            if (first)
            {
                limitHeight = this.ActualHeight - maxDownTHeight- imgSize / 2;
                hTextStep = this.ActualHeight / strLeftMark.Length;
                wTextStep = this.ActualWidth / strDownMark.Length+ 2;
                RoundPoint.X = maxLeftTWidth + radius / 2;
                RoundPoint.Y = radius / 2;
                roundLeftEdge = maxLeftTWidth-imgSize /2;
                roundBottomEdge = this.ActualHeight - maxDownTHeight;
                roundRightEdge = this.ActualWidth - radius / 2;
                roundTopEdge = radius / 2;
                first = false;
                // With height 300 and maxDownTHeight 24, hMoveStep = 120/276 ≈ 0.435. With width
                // 400, maxLeftTWidth 40 and imgSize 49, wMoveStep = 120/311 ≈ 0.386.
                hMoveStep = maxTotaly / (this.ActualHeight - maxDownTHeight);
                wMoveStep = maxTotalx / (this.ActualWidth - maxLeftTWidth - imgSize);
                // Loads the eq_(i+1) image for each handle and places the handle from its stored
                // values. HOR goes before VER so that the second call's rectangle includes the
                // left set by the first.
                for (int i = 0; i < maxImg; i++)
                {
                    locParam[i] = new LocParam();
                    btnSources[i] = new BitmapImage();
                    btnSources[i].BeginInit();
                    btnSources[i].UriSource = new Uri("pack://application:,,,/Resources/Images/eq_" + (i + 1) + "_default.png", UriKind.RelativeOrAbsolute);
                    btnSources[i].EndInit();
                    GetPositionFromId(0, i, device.m_ChanelEdit[device.chPos].AGC_Datas[i][0]);
                    GetPositionFromId(1, i, device.m_ChanelEdit[device.chPos].AGC_Datas[i][1]);
                    if (i == 0)
                    {
                        System.Diagnostics.Debug.WriteLine("left=" + locParam[i].left + "=== locParam[i].top=" + locParam[i].top + "=== locParam[i].right=" + locParam[i].right + "=== locParam[i].bottom=" + locParam[i].bottom);
                    }
                }
            }
        }

        /// <summary>
        /// Clamps a corner in pixels. top runs from -imgSize/2 (centre on the top edge) to
        /// limitHeight (centre on the plot's bottom edge, value 0); left runs from maxLeftTWidth -
        /// imgSize/2 to 120/wMoveStep + imgSize/2. Only the given LocParam changes.
        /// </summary>
        public void LimitRange(LocParam locParam)
        {
            if (locParam.top <= -imgSize / 2)
            {
                locParam.top = -imgSize / 2;
            }
            else if (locParam.top >= limitHeight)
            {
                locParam.top = limitHeight;
            }
            if (locParam.left <= maxLeftTWidth-imgSize / 2)
            {
                locParam.left = maxLeftTWidth - imgSize / 2;
            }
            else if (locParam.left >= (120d / wMoveStep) + imgSize / 2)
            {
                locParam.left = (120d / wMoveStep) + imgSize / 2;
            }
        }
        /// <summary>
        /// The background is drawn 1 px right of and 1 px above the plot's origin.
        /// </summary>
        private double Image_Local_Correction_x = 1;
        private double Image_Local_Correction_y = 1;
        /// <summary>
        /// Recomputes sizes through initParam on every render, then draws the background, the
        /// labels and the handles. For the handles it draws a yellow segment between consecutive
        /// centres (three segments for four handles), then each image at btnRects, so the images
        /// cover the line ends.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            initParam(); 
            dc.DrawImage(source, new Rect(maxLeftTWidth + Image_Local_Correction_x , 0 - Image_Local_Correction_y, this.ActualWidth, this.ActualHeight - maxDownTHeight));
         
            //绘制左侧文字
            for (int i = 0; i < strLeftMark.Length; i++)
            {
                // The top five left labels are lifted 2 px.
                if (i < 5)
                    dc.DrawText(LeftTexts[i], new Point(0, i * hTextStep - 2));
                else
                    dc.DrawText(LeftTexts[i], new Point(0, i * hTextStep));
            }

            //绘制下方刻度
            for (int i = 0; i < strDownMark.Length; i++)
            {
                // The bottom labels are rebuilt on every render at the current textSize.
                FormattedText formattedText = new FormattedText
                         (
                         strDownMark[i],
                         CIR,
                         FlowDirection.LeftToRight,
                         new Typeface("Verdana"),
                         textSize,
                         Brushes.White
                         );

                // Label i goes at x = (i+1)·wTextStep − 8, so the empty first label sits one step
                // in; its y is seven left-label steps down plus its own height and 12.
                dc.DrawText(formattedText, new Point((i+1) * wTextStep-8, hTextStep * 7 + formattedText.Height + 12));
            }

            //绘制所有按钮
            for (int i = 0; i < maxImg; i++)
            {
                if (i < maxImg - 1)
                {
                    dc.DrawLine(yellowPen, new Point(locParam[i].GetCenterX(imgSize), locParam[i].GetCenterY(imgSize)), new Point(locParam[i + 1].GetCenterX(imgSize), locParam[i + 1].GetCenterY(imgSize)));
                }
                dc.DrawImage(btnSources[i], btnRects[i]);
            }
        }

        /// <summary>
        /// Raises param to value only when value is larger: 40 and then 35 leaves 40.
        /// </summary>
        public void CalMaxValue(ref double param, double value)
        {
            if (value > param)
                param = value;
        }

 
        /// <summary>
        /// Capturing the mouse keeps move events arriving while the cursor is outside the element.
        /// GetClickIndex then sets curIndex if a handle was hit.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            ((UIElement)e.Source).CaptureMouse();
  
            downPoint = e.GetPosition(this);
            System.Diagnostics.Debug.WriteLine("x=======" + downPoint.X + "=====Y===" + downPoint.Y);
            GetClickIndex(downPoint);
        }
        
        /// <summary>
        /// Converts a corner back to a value, the inverse of GetPositionFromId; a null param leaves
        /// xID and yID unchanged. For HOR with left 173.6, maxLeftTWidth 40, imgSize 49 and
        /// wMoveStep ≈ 0.386: (173.6 − 40 + 24.5) × 0.386 ≈ 61, the ceiling is 61, minus 1 gives
        /// 60.
        /// </summary>
        public void GetCurID( int type ,LocParam param)
        {
            if (param == null)
                return;           
            if (type == HOR)
            {
                xID = (int)Math.Ceiling((param.left-maxLeftTWidth+ imgSize / 2) * wMoveStep)-1;
            }
            else
            {
                // Takes the centre's distance from the top in units and flips it, because screen y
                // grows downward. With top 182.5, imgSize 49 and hMoveStep ≈ 0.435: 207 × 0.435 ≈
                // 90, so yID = 120 − 90 = 30.
                yID=(int)Math.Round(Math.Abs((param.top  + imgSize / 2)*hMoveStep));         
                yID = maxTotaly - yID ;
                // A centre within one unit of the top edge reads as 120 outright.
                if (param.top < (1 / hMoveStep- imgSize / 2))
                    yID = 120;
             
            }
           
        }

        /// <summary>
        /// Converts a value to a corner. HOR puts the centre at maxLeftTWidth + (id+1)/wMoveStep;
        /// VER puts it at ActualHeight − maxDownTHeight − id/hMoveStep, so id 0 sits on the plot's
        /// bottom edge. With the sizes above, x 60 gives left ≈ 173.6 and y 30 gives top ≈ 182.5.
        /// The call also sets xID or yID to id and rebuilds btnRects[index] from both current
        /// coordinates.
        /// </summary>
        public void GetPositionFromId(int type, int index,int id)
        {
            double left = locParam[index].left;
            double top = locParam[index].top;
            if (type == HOR)
            {
                xID = id;              
                left = ((id+1) / wMoveStep) - imgSize / 2 + maxLeftTWidth;
                locParam[index].left = left;
            }
            else
            {
               
                yID = id;
                top = this.ActualHeight - ((id) / hMoveStep + maxDownTHeight + imgSize / 2); 
                locParam[index].top = top;
            }
            btnRects[index] = new Rect(left, top, imgSize, imgSize);
        }

        /// <summary>
        /// Tests handles 0 to 3 in order against their squares, and the first match wins, so where
        /// handles overlap the lower index is picked. A miss leaves curIndex as it was, which is -1
        /// outside a drag.
        /// </summary>
        public void GetClickIndex(Point point)
        {
            for (int i = 0; i < 4; i++)
            {
                if (point.X >= (locParam[i].left) && point.X <= (locParam[i].left + imgSize) && (point.Y >= locParam[i].top) && (point.Y <= locParam[i].top + imgSize))
                {
                    curIndex = i;
                    return;

                }
            }

        }
        public void FreshSelectIndex(int pos)
        {
        }
        /// <summary>
        /// Setting curIndex to -1 ends the drag, so later moves change nothing until the next hit.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            ((UIElement)e.Source).ReleaseMouseCapture();
            curIndex = -1;    
         }
        double xx=0;
        /// <summary>
        /// Returns the handle's current {x, y} values, indexed by HOR and VER, and overwrites xID
        /// and yID along the way.
        /// </summary>
        public int[] Get_Point_Value(int Index)
        {
            LocParam locParam = this.locParam[Index];

            GetCurID(LanleVio.common.AgcUserControl.HOR, locParam);
            GetCurID(LanleVio.common.AgcUserControl.VER, locParam);
            return new int[2]{ xID, yID };
         }
                /// <summary>
                /// Acts only while a handle is held, and the order of steps matters. ModifyRange
                /// centres the handle under the cursor and applies value bounds and neighbour
                /// rules, then LimitRange clamps the pixels. GetCurID then recomputes xID and yID
                /// from the final position, so the event reports where the handle really ended up.
                /// </summary>
                protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            movePoint = e.GetPosition(this);

            double s = movePoint.X - downPoint.X;
            double d = movePoint.Y - downPoint.Y;

            if (curIndex>=0)
            {
                if (xx > movePoint.X)
                {
                    Console.WriteLine("鼠標xxxxx{0}", movePoint.X.ToString());
                }
                xx= movePoint.X;
                ModifyRange(curIndex, movePoint);
                LimitRange(locParam[curIndex]);                
                GetCurID(HOR, locParam[curIndex]);
                GetCurID(VER, locParam[curIndex]);
             
                downPoint.X = movePoint.X;
                downPoint.Y = movePoint.Y;
                onAgcDragMoveEvent?.Invoke(curIndex, xID, yID);
            }
        }

        /// <summary>
        /// Centres handle pos on P and stores imgSize as the width and height in right and bottom.
        /// It clamps both values to 0..120, snapping back through GetPositionFromId when either is
        /// out of range, then applies the rule for that handle.
        /// </summary>
        public void ModifyRange(int pos, Point P)
        {
            int HOR = LanleVio.common.AgcUserControl.HOR;
            int VER = LanleVio.common.AgcUserControl.VER;
            LocParam locParam = this.locParam[pos];
            locParam.left = P.X - imgSize / 2;
            locParam.top = P.Y - imgSize / 2;
            locParam.right = imgSize ;
            locParam.bottom = imgSize ;
            int[] point_value = Get_Point_Value(pos);
            if (point_value[HOR] > 120)
            {
                 point_value[HOR] = 120;
                GetPositionFromId(HOR, pos, point_value[HOR]);
                 
            }
            if (point_value[HOR] < 0)
            {
                point_value[HOR] = 0;
                 GetPositionFromId(HOR, pos, point_value[HOR]);
                 
            }
            if (point_value[VER] > 120)
            {
                point_value[VER] = 120;
                GetPositionFromId(VER, pos, point_value[VER]);
                 
            }
            if (point_value[VER] < 0)
            {
                point_value[VER] = 0;
                GetPositionFromId(VER, pos, point_value[VER]);
                 
            }
 
            // Handle 0 stays at y value 0, and its x may not pass handle 1's: x0 = 50 with x1 = 40
            // becomes 39, while equal values are kept.
            if (pos == 0)
            {   
                int[] point_value1 =Get_Point_Value(0);
                int[] point_value2 = Get_Point_Value(1);
                if ((point_value1[HOR])>(point_value2[HOR]))
                {
                    point_value1[HOR] =(point_value2[HOR])-(1);
                }
                GetPositionFromId(HOR, pos, point_value1[HOR]);
                GetPositionFromId(VER, pos, 0);

                 
            }
            // Handle 1 keeps its x strictly between handles 0 and 2 and its y no higher than
            // handle 2's. If handles 0 and 2 leave no room, the later check against handle 2 wins.
            if (pos == 1)
            {
                int[] point_value1 = Get_Point_Value(0);
                int[] point_value2 = Get_Point_Value(1);
                int[] point_value3 = Get_Point_Value(2);
                if (!(point_value2[HOR] > point_value1[HOR]))
                {
                    point_value2[HOR] = point_value1[HOR] + 1;
                }
                if (!(point_value2[HOR] < point_value3[HOR]))
                {
                    point_value2[HOR] = point_value3[HOR] - 1;
                }
                if (point_value2[VER] > point_value3[VER])
                {
                    point_value2[VER] = point_value3[VER];
                }
                GetPositionFromId(HOR,pos, point_value2[HOR]);
                GetPositionFromId(VER, pos, point_value2[VER]);
            }
            // Handle 2 keeps its x strictly between handles 1 and 3, and its y from handle 1's
            // value up to one below handle 3's. When bounds conflict, the later check overrides
            // the earlier one.
            if (pos == 2)
            {
                
                int[] point_value2 = Get_Point_Value(1);
                int[] point_value3 = Get_Point_Value(2);
                int[] point_value4 = Get_Point_Value(3);
                if (!(point_value3[HOR] > point_value2[HOR]))
                {
                    point_value3[HOR] = +(1 + point_value2[HOR]);
                }
                if (point_value3[VER] < point_value2[VER])
                {
                    point_value3[VER] =point_value2[VER];
                }
                if (!(point_value3[HOR] < point_value4[HOR]))
                {
                    point_value3[HOR] = point_value4[HOR] - 1;
                }
                if (!(point_value3[VER] < point_value4[VER]))
                {
                    point_value3[VER] = point_value4[VER] - 1;
                }
                GetPositionFromId(HOR, pos, point_value3[HOR]);
                GetPositionFromId(VER, pos, point_value3[VER]);
            }

            // Handle 3 is pinned to x value 120, and its y stays at least one above handle 2's.
            if (pos == 3)
            {
                
                int[] point_value3 = Get_Point_Value(2);
                int[] point_value4 = Get_Point_Value(3);
               
                if (!(point_value4[VER] > point_value3[VER]))
                {
                    point_value4[VER] = 1 + point_value3[VER];
                }
                GetPositionFromId(HOR, pos, 120);
                GetPositionFromId(VER, pos, point_value4[VER]);
            }
            
            // GetPositionFromId has already written through this same LocParam object, so the
            // rectangle reflects every snap above.
            btnRects[pos] = new Rect(locParam.left, locParam.top, locParam.right, locParam.bottom);
        }

        /// <summary>
        /// A pixel-offset variant that moves one axis by del. left is bounded to imgSize/2 ..
        /// maxTotalx/wMoveStep + imgSize/2 and top to -imgSize/2 .. maxTotaly/hMoveStep −
        /// imgSize/2, and both signs of del use the same bounds. Neighbour rules are then applied
        /// in pixels.
        /// </summary>
        public void ModifyRange(int type, int pos, double del)
        {
            LocParam locParam = this.locParam[pos];
            if (type == HOR)
            {
                if (del < 0)
                {
                    if (locParam.left - Math.Abs(del) > maxTotalx / wMoveStep + imgSize / 2)
                        locParam.left = maxTotalx / wMoveStep + imgSize / 2;
                    else if (locParam.left - Math.Abs(del) < imgSize / 2)
                        locParam.left = imgSize / 2;
                    else
                        locParam.left = locParam.left - Math.Abs(del);
                }
                else
                {
                    if (locParam.left + Math.Abs(del) > maxTotalx / wMoveStep + imgSize / 2)
                        locParam.left = maxTotalx / wMoveStep + imgSize / 2;
                    else if (locParam.left + Math.Abs(del) < imgSize / 2)
                        locParam.left = imgSize / 2;
                    else
                        locParam.left = locParam.left + Math.Abs(del);
                }
                locParam.right = imgSize;

            }
            else
            {
                if (del < 0)
                {
                    if (locParam.top - Math.Abs(del) < -imgSize / 2)
                        locParam.top = -imgSize / 2;
                    else if (locParam.top - Math.Abs(del) > maxTotaly / hMoveStep - imgSize / 2)
                        locParam.top = maxTotaly / hMoveStep - imgSize / 2;
                    else
                        locParam.top = locParam.top - Math.Abs(del);
                }
                else
                {
                    if (locParam.top + Math.Abs(del) < -imgSize / 2)
                        locParam.top = -imgSize / 2;
                    else if (locParam.top + Math.Abs(del) > maxTotaly / hMoveStep - imgSize / 2)
                        locParam.top = maxTotaly / hMoveStep - imgSize / 2;
                    else
                        locParam.top = locParam.top + Math.Abs(del);
                }
                locParam.bottom = imgSize;
            }
            // fa and fb are zero, so the neighbour rules below place a handle exactly on its
            // neighbour's coordinate.
            double fa = 0.0d;
            double fb = 0.0d;
            if (pos == 0)
            {
                // Handle 0's centre is fixed at y = 120/hMoveStep, which is ActualHeight −
                // maxDownTHeight, the plot's bottom edge.
                locParam.top = +(120 / hMoveStep) - imgSize / 2;
                if (locParam.left >= this.locParam[1].left)
                {
                    locParam.left = this.locParam[1].left - fa;
                }
            }
            if (pos == 1)
            {
                // Handle 1 is snapped onto the value grid by a round trip through Get_Point_Value
                // and GetPositionFromId, then kept left of handle 2.
                int[] point_value2 = Get_Point_Value(1);
                int[] point_value3 = Get_Point_Value(2);
                Console.WriteLine("原始x   {0}",locParam.left);
                GetPositionFromId(0, 1, point_value2[0]);
                GetPositionFromId(1, 1, point_value2[1]);
                
                if (!(point_value2[0] < point_value3[0]))
                {
                    GetPositionFromId(0, 1, (point_value3[0] - 1));
                }
                Console.WriteLine("修正x   {0}", locParam.left);
            }
            if (pos == 2)
            {
               
                // Screen y grows downward, so handle 2 is kept no lower than handle 1 and no
                // higher than handle 3, landing level with it when pushed past.
                if (locParam.left <= this.locParam[1].left)
                {
                    locParam.left = this.locParam[1].left + fa;
                }
                if (locParam.top > this.locParam[1].top)
                {
                    locParam.top = this.locParam[1].top;
                }
                if (locParam.top <= this.locParam[3].top)
                {
                    locParam.top = this.locParam[3].top - fb;
                }
            }
            if (pos == 3)
            {

                // Handle 3 is kept level with or above handle 2 on screen, and its left is pinned
                // at 120/wMoveStep + imgSize/2.
                if (locParam.top >= this.locParam[2].top)
                {
                    locParam.top = this.locParam[2].top - fb;
                }
                locParam.left = 120 / wMoveStep + imgSize / 2;
            }
            if (pos == 4)
            {
                if (locParam.left < 200 / wMoveStep + imgSize / 2)
                {
                    locParam.left = 200 / wMoveStep + imgSize / 2;
                }
                if (locParam.left > (240 / wMoveStep) + imgSize / 2)
                {
                    locParam.left = (240 / wMoveStep) + imgSize / 2;
                }
            }
            if (pos == 5)
            {

                if (locParam.left < (240 / wMoveStep + imgSize / 2))
                {
                    locParam.left = 240 / wMoveStep + imgSize / 2;
                }
                if (locParam.left > (280 / wMoveStep) + imgSize / 2)
                {
                    locParam.left = 280 / wMoveStep + imgSize / 2;
                }
            }
            if (pos == 6)
            {
                locParam.left = 288 / wMoveStep + imgSize / 2;
            }

            btnRects[pos] = new Rect(locParam.left, locParam.top, locParam.right, locParam.bottom);
        }

    }

    
    /// <summary>
    /// Holds a handle's top-left corner in control pixels. right and bottom hold the width and
    /// height (imgSize), not edges, and the centre helpers add half the size.
    /// </summary>
    public class LocParam
    {
         
        public double left;
        public double top;
        public double right;
        public double bottom;
 
      
        public double GetCenterX(double imgSize)
        {
            return left + imgSize / 2;
        }

        public double GetCenterY(double imgSize)
        {
            return top + imgSize / 2;
        }




    }
}
