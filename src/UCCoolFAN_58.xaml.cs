/*
 * WPF user control that edits one fan motor parameter set, packs it into a 256-byte block, merges
 * that block into a copy of a bin file, and runs write and verify operations through the main
 * window. Control handlers write each edited value into the shared m_csCoolFanParam object.
 * CalcParams reads that object and the speed-curve points to build the block. The speed curve
 * lives in three DataTables: one per loop mode, plus dtSpeedCurve, the copy bound to the grid and
 * drawn as a curve. Generating or opening a file sets m_SrcCrcValue, which Verify sends, and a 200
 * ms timer polls the main window until the operation ends.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading;
using System.Windows.Threading;
using System.Data;
using NumericUpDown = System.Windows.Forms.NumericUpDown;
using DataGridView = System.Windows.Forms.DataGridView;
using DataGridViewRow = System.Windows.Forms.DataGridViewRow;
using DataGridViewCellEventArgs = System.Windows.Forms.DataGridViewCellEventArgs;
using DataGridViewCellValidatingEventArgs = System.Windows.Forms.DataGridViewCellValidatingEventArgs;
using DataGridViewAutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode;

namespace RenvaZo
{
    /// <summary>
    /// UCCoolFAN_58.xaml 的交互逻辑
    /// </summary>
    public partial class UCCoolFan_58 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Main window taken from Application.Current.MainWindow in the constructor. The write,
        /// verify and timer code call its download, verify, status and CRC methods.
        /// </summary>
        private MainWindow mainWindow { get; set; }

        // 格式化参数
        private const UInt16 START_ADDR_COOLFAN_58 = 0x1680;
        /// <summary>
        /// Last byte of the 256-byte parameter area: 0x1680 + 255 = 0x177F. btn_Generate_Click
        /// writes BUF_SIZE bytes starting at START_ADDR_COOLFAN_58, which is file offsets 5760
        /// through 6015.
        /// </summary>
        private const UInt16 END_ADDR_COOLFAN_58 = START_ADDR_COOLFAN_58 + 127 + 128;

        private const UInt16 SECTOR_SIZE = 128;                         // 扇区大小128Byte
        /// <summary>
        /// Full-scale integer for Q15 values. Q15() multiplies a 0.0-1.0 fraction by it, so 1.0
        /// maps to 32767, and SetDisplayVal divides by it to undo that scaling.
        /// </summary>
        private const int PWM_Q = 32767;                                // PWM 频率Q值
        private const int SLOPE_Q = 1024;                               // 斜率Q值
        /// <summary>
        /// Length of the parameter block built by CalcParams and GetData and merged into the bin
        /// file. Its last index, 0xFF, holds ParamValidEn.
        /// </summary>
        private const int BUF_SIZE = 256;
        /// <summary>
        /// Set on every CalcParams run from the pole pair and speed base, and read by
        /// SetDisplayVal. It stays 0 until CalcParams has run once, and while it is 0 SetDisplayVal
        /// reports a target speed of 0.
        /// </summary>
        private UInt64 SPEED_K = 0;
        private UInt64 PWMDDR_K = 0;
        byte FG_K = 0;

        // 参数
        public CSCoolFan_58 m_csCoolFanParam = new CSCoolFan_58();

        /// <summary>
        /// Table bound to dgv_SpeedCurve and drawn as the curve. It holds a copy of one of the two
        /// mode tables, so grid edits reach dtSpeedCurve_OL or dtSpeedCurve_CL only when
        /// CellEndEdit or SetParam copy them back.
        /// </summary>
        DataTable dtSpeedCurve;

        DataTable dtSpeedCurve_OL;  // Open Loop Speed Curve table
        DataTable dtSpeedCurve_CL;  // Close Loop Speed Curve table
        /// <summary>
        /// Points (column 0, column 1) read from dtSpeedCurve. CalcParams derives the eleven curve
        /// segments from them and GetPointY interpolates on them. UpdateSpeedCurve overwrites
        /// entries by index, so InitSpeedCurvePoints must build the collection to full length
        /// first.
        /// </summary>
        PointCollection m_SpeedCurvePoints = new PointCollection();   // speed curve collection

        // 写文件相关参数
        private UInt16 m_SrcCrcValue = 0;
        /// <summary>
        /// Ticks every 200 ms once a write or verify starts. Each tick returns while the main
        /// window is busy; the first tick after that shows the result and stops the timer.
        /// </summary>
        private DispatcherTimer m_dTimer = new DispatcherTimer();
        /// <summary>
        /// Set to 1 by btn_WriteEfuse_Click and to 2 by btn_Verify_Click. The tick handler treats 2
        /// as verify and any other value as a write.
        /// </summary>
        private byte m_OptionType;

        public UCCoolFan_58()
        {
            InitializeComponent();

            // The cast throws InvalidCastException if the application's main window is of another
            // type, so the control only works when hosted under MainWindow.
            mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;

            // WinForms grid events: validation limits each cell's range, and end-of-edit copies
            // the table back to the active mode and redraws.
            dgv_SpeedCurve.CellValidating += dgv_SpeedCurve_CellValidating;
            dgv_SpeedCurve.CellEndEdit += dgv_SpeedCurve_CellEndEdit;

            // The timer is configured here but started only by the write and verify buttons.
            m_dTimer.Interval = TimeSpan.FromMilliseconds(200);
            m_dTimer.Tick += m_dTimer_Tick;

            // Order matters here. Defaults are set before the bindings attach, so the controls
            // show them. InitSpeedCurveDgv then builds both mode tables and m_SpeedCurvePoints
            // before InitSpeedCurve draws from those points.
            InitParamValue();
            SetParamBinding();
            InitSpeedCurveDgv(true);
            InitSpeedCurve();

            // Zero width hides the lead-angle tab header. The tab stays in the control, and its
            // curve is drawn only when the tab gets focus or a lead-angle slider moves.
            tabItem_LeadAngleCurve.Width = 0;    // 不需要显示
            
        }

        #region private func

        /// <summary>
        /// 初始化对象默认参数
        /// </summary>
        private void InitParamValue()
        {
            //风扇保持模式：0-否，1-是
            m_csCoolFanParam.TailWindDetect = 0;
            // 工作电压类型：0-12V额定，1-48V额定
            m_csCoolFanParam.OperationVoltage = 0;
            // Dead time 驱动死区时间设置，单位300ns， 0-4.5us
            m_csCoolFanParam.DeadTime = 2;          // 0.3us*2 = 0.6us
            // 风扇极对数
            m_csCoolFanParam.PolePair = 2;
            // 快速启动波形斜率控制，单位4ms，0-1020ms
            m_csCoolFanParam.TimeStartPwmRamp = 20;     // 4ms * 20 = 80ms
            // 加速波形斜率控制，单位4ms，0-1020ms
            m_csCoolFanParam.TimeRunPwmRamp = 20;   // 4ms * 20 = 80ms
            // 堵转角,单位：度(°)，0-45deg
            m_csCoolFanParam.BlockAngle1 = 5;
            // 下降沿相位角,单位：度(°)，0-45deg
            m_csCoolFanParam.FallAngle1 = 0;
            // 上升沿相位角,单位：度(°)，0-45deg
            m_csCoolFanParam.RiseAngle1 = 0;
            // 配置提前角
            m_csCoolFanParam.LeadAngleMin = -5;
            // 配置提前角
            m_csCoolFanParam.LeadAngleMax = -20;
            // 提前角设置的下限占空比
            m_csCoolFanParam.LeadAngleDutyMin = 0.2f;
            // 提前角设置的上限占空比
            m_csCoolFanParam.LeadAngleDutyMax = 0.8f;
            // 参数配置是否有效标志位
            m_csCoolFanParam.ParamValidEn = 1;

            // Through UpdateRadioBtn, HallMode 0 selects rb_HallIC and PwmFreqRange 0 selects
            // rb_PwmLt800. Any nonzero value selects the other button of each pair.
            m_csCoolFanParam.HallMode = 0;      // Hall IC
            m_csCoolFanParam.HallHysMode = 1;
            m_csCoolFanParam.HallFilterMode = 1;

            // Fields not set in this method keep the values CSCoolFan_58 gives them. CalcParams
            // packs PWM frequency, duties, speed base and PI gains from those values until a
            // control edits them.
            m_csCoolFanParam.MotorCtrlMode = 0;
            m_csCoolFanParam.DirectRotation = 0;
            m_csCoolFanParam.DecayMode = 1;

            m_csCoolFanParam.PwmFreqRange = 0;  // 0 - <800Hz, 1 - >800Hz

            m_csCoolFanParam.SignalOut = 0;
            m_csCoolFanParam.Timer1Psc = 4;

            // ControlMode 0 matches the open-loop table that the constructor passes to
            // InitSpeedCurveDgv(true).
            m_csCoolFanParam.ControlMode = 0;   // Open Loop mode
            m_csCoolFanParam.EnCurLimit = 0;
            // CurrentLimitValue is a slider step, not amperes. It is shown in amperes only through
            // ShowCurrentLimitValue, which also needs RS.
            m_csCoolFanParam.CurrentLimitValue = 2;

            m_csCoolFanParam.EnableOverCurrent = 0;

            m_csCoolFanParam.VoltageProtect = 0;

            m_csCoolFanParam.HallEdge = 0;


            // Target Speed
            m_csCoolFanParam.TgtSpeed = 0;
        }

        /// <summary>
        /// 根据数据源DataSource设置各控件属性Source
        /// </summary>
        /// <param name="dataSource">设置为CSCoolFan_58对象为刷新参数，设置为null可以清空属性，绑定失效</param>
        private void SetParamBinding(object dataSource)
        {
            // Bindings declared on each control resolve against this DataContext. Passing null
            // detaches the listed controls, and passing the parameter object attaches them. Only
            // the controls named here are switched.
            sl_DeadTime.DataContext = dataSource;
            sl_PolePair.DataContext = dataSource;
            sl_TimeStartPWMRamp.DataContext = dataSource;
            sl_TimeRunPWMRamp.DataContext = dataSource;
            sl_CurrentLimitValue.DataContext = dataSource;
            sl_OverCurrentValue.DataContext = dataSource;

            sl_BlockAngle1.DataContext = dataSource;
            sl_FallAngle1.DataContext = dataSource;
            sl_RiseAngle1.DataContext = dataSource;

            sl_LeadAngleMin.DataContext = dataSource;
            sl_LeadAngleMax.DataContext = dataSource;
            sl_LeadAngleDutyMin.DataContext = dataSource;
            sl_LeadAngleDutyMax.DataContext = dataSource;

            // Radio buttons get the same DataContext, and UpdateRadioBtn also sets their IsChecked
            // directly from the object's fields.
            rb_HallIC.DataContext = dataSource;
            rb_HallElement.DataContext = dataSource;

            rb_PwmLt800.DataContext = dataSource;
            rb_PwmGt800.DataContext = dataSource;

            rb_RatedVoltage12V.DataContext = dataSource;
            rb_RatedVoltage48V.DataContext = dataSource;

            rb_OpenLoop.DataContext = dataSource;
            rb_CloseLoop.DataContext = dataSource;

            rb_CurLimitDisable.DataContext = dataSource;
            rb_CurLimitEnable.DataContext = dataSource;

            rb_EnOverCurrent0.DataContext = dataSource;
            rb_EnOverCurrent1.DataContext = dataSource;

            cb_ParamValidEn.DataContext = dataSource;

            // tb_CurSpeed is tied to the same object whose TgtSpeed SetDisplayVal rewrites.
            tb_CurSpeed.DataContext = dataSource;
        }

        /// <summary>
        /// 刷新绑定参数
        /// </summary>
        private void SetParamBinding()
        {
            // Assigning null first forces every binding to re-resolve even when m_csCoolFanParam
            // is the same object as before. WPF raises no DataContext change when the assigned
            // value is identical to the current one.
            SetParamBinding(null);
            SetParamBinding(m_csCoolFanParam);
        }

        /// <summary>
        /// 计算输出参数，供写入Flash或者用以ControlBoard芯片通讯
        /// </summary>
        /// <param name="pbyTgtBuf"></param>
        /// <param name="index"></param>
        /// <param name="Length"></param>
        private int CalcParams(byte[] pbyTgtBuf, int index, int Length)
        {
            // Work buffer of BUF_SIZE bytes. Bytes 134 to 254 are never assigned and stay zero,
            // and only positions index to Length-1 are copied to the caller's buffer at the end. A
            // failed range check on the arguments returns 1 before anything is written to
            // pbyTgtBuf.
            byte[] Buf = new byte[BUF_SIZE];
            Formula_58 cs = new Formula_58();

            // 合法性检查
            if (index < 0 || Length <= 0 || index >= Buf.Length || (index + Length - 1) > Buf.Length) return 1;

            // Motor Parameter
            Buf[0] = m_csCoolFanParam.OperationVoltage;                          // 0-12V, 1-48V
            // From here on, multi-byte values are stored high byte first. A 16-bit value 0x1234
            // goes to Buf[n] = 0x12 and Buf[n+1] = 0x34.
            Buf[1] = cs.CalcDeadTime(m_csCoolFanParam.DeadTime);
            Buf[2] = m_csCoolFanParam.HallMode;                                   // 0-Hall IC，1 - Hall element
            Buf[3] = m_csCoolFanParam.ControlMode;                               // 0-OL,1-CL 

            // Ramp times, pole pair, FG settings and the current options are copied as raw bytes
            // without conversion.
            Buf[4] = m_csCoolFanParam.TimeStartPwmRamp;     // TimeStartPwmRamp     
            Buf[5] = m_csCoolFanParam.TimeRunPwmRamp; 	    // TimeRunPwmRamp      

            Buf[6] = m_csCoolFanParam.PolePair;                                 // Pole number

            Buf[7] = m_csCoolFanParam.FGMult;                                    // FGMult    
            Buf[8] = m_csCoolFanParam.FGDivision;                                // FGDivision
            Buf[9] = m_csCoolFanParam.EnCurLimit;				// EnCurLimit       

            Buf[10] = m_csCoolFanParam.CurrentLimitValue;			// CurrentLimitValue      
            Buf[11] = m_csCoolFanParam.EnableOverCurrent;			// EnableOverCurrent     
            Buf[12] = m_csCoolFanParam.OverCurrentValue;			// OverCurrentValue      

            // Block Angle
            Buf[13] = cs.CalcBlockAngle(m_csCoolFanParam.BlockAngle1);
            // Lead Angle - Lowest Speed
            int nLeadAngleMin = cs.CalcLeadAngle(m_csCoolFanParam.LeadAngleMin);      // 将 -90~90％的提前角参数转换为 -127~127 的数值
            // The int is cut to its low byte, so a negative lead angle is stored in two's
            // complement; for example, -7 becomes 0xF9.
            Buf[14] = (byte)nLeadAngleMin;

            // Lead Angle - Highest Speed
            int nLeadAngleMax = cs.CalcLeadAngle(m_csCoolFanParam.LeadAngleMax);      // 将 -90~90％的提前角参数转换为 -127~127 的数值
            Buf[15] = (byte)nLeadAngleMax;

            Buf[16] = cs.CalcFallAngle(m_csCoolFanParam.FallAngle1); 		// Falling Phase Shift
            Buf[17] = cs.CalcRiseAngle(m_csCoolFanParam.RiseAngle1);           // Rising Phase Shift
            // The same PwmFreq yields two values. The integer period fills bytes 18-19, and the
            // float frequency is kept for the PWMDDR_K constant at bytes 126-129.
            UInt16 PwmPeriod = cs.CalcPwmFreq(m_csCoolFanParam.PwmFreq);
            float fPwmFreq = cs.CalcPwmFreq_F(m_csCoolFanParam.PwmFreq);
            Buf[18] = (byte)(PwmPeriod >> 8);   // PWM Period
            Buf[19] = (byte)(PwmPeriod);

            // Each duty field calls Q15_w twice, once per byte. Each pair of bytes holds the high
            // and low byte of the same 16-bit result.
            Buf[20] = (byte)(cs.Q15_w(m_csCoolFanParam.OffPwmDuty) >> 8);             // Off PWM DutyCycle
            Buf[21] = (byte)(cs.Q15_w(m_csCoolFanParam.OffPwmDuty));
            Buf[22] = (byte)(cs.Q15_w(m_csCoolFanParam.OnPwmDuty) >> 8);             // On PWM DutyCycle
            Buf[23] = (byte)(cs.Q15_w(m_csCoolFanParam.OnPwmDuty));

            Buf[24] = (byte)(cs.Q15_w(m_csCoolFanParam.StartMotorDutyCycle) >> 8);   // Start Motor PWM DutyCycle
            Buf[25] = (byte)(cs.Q15_w(m_csCoolFanParam.StartMotorDutyCycle));
            // TimeStartToRun and the timing fields at bytes 44-49 are UInt16 values written
            // without conversion.
            Buf[26] = (byte)(m_csCoolFanParam.TimeStartToRun >> 8); // TimeStartToRun 
            Buf[27] = (byte)(m_csCoolFanParam.TimeStartToRun);
            Buf[28] = (byte)(cs.Q15_w(m_csCoolFanParam.StartDutyLimit) >> 8);   // Start Duty Limit
            Buf[29] = (byte)(cs.Q15_w(m_csCoolFanParam.StartDutyLimit));

            Buf[30] = (byte)(cs.Q15_w(m_csCoolFanParam.IncDeltaSpd) >> 8);      // Increase Duty Cycle Step By Step: 0 - 0x7FFF
            Buf[31] = (byte)(cs.Q15_w(m_csCoolFanParam.IncDeltaSpd));
            Buf[32] = (byte)(cs.Q15_w(m_csCoolFanParam.DecDeltaSpd) >> 8);      // Decrease Duty Cycle Step By Step: 0 - 0x7FFF
            Buf[33] = (byte)(cs.Q15_w(m_csCoolFanParam.DecDeltaSpd));

            // SpeedBase is read once and reused for the minimum speed, every speed-curve offset
            // and slope, and SPEED_K, so all of them are scaled against the same base.
            UInt16 SpeedBase = m_csCoolFanParam.SpeedBase;
            Buf[34] = (byte)(SpeedBase >> 8);   // System speed Base(单位1RPM) 
            Buf[35] = (byte)(SpeedBase);

            // KP and KI are scaled with Qn_w using 16, while the duty fields use Q15_w. Only the
            // low 16 bits of each result are stored.
            Buf[36] = (byte)(cs.Qn_w(m_csCoolFanParam.KP,16) >> 8);              // KP           
            Buf[37] = (byte)(cs.Qn_w(m_csCoolFanParam.KP, 16));
            Buf[38] = (byte)(cs.Qn_w(m_csCoolFanParam.KI, 16) >> 8);              // KI         
            Buf[39] = (byte)(cs.Qn_w(m_csCoolFanParam.KI, 16));
            Buf[40] = (byte)(cs.Q15_w(m_csCoolFanParam.UKMax) >> 8);          // Output Uk upper limit     
            Buf[41] = (byte)(cs.Q15_w(m_csCoolFanParam.UKMax));
            Buf[42] = (byte)(cs.Q15_w(m_csCoolFanParam.UKMin) >> 8);          // Output Uk Down limit      
            Buf[43] = (byte)(cs.Q15_w(m_csCoolFanParam.UKMin));

            Buf[44] = (byte)(m_csCoolFanParam.TimeLockDetect >> 8);   // TimeLockDetect     
            Buf[45] = (byte)(m_csCoolFanParam.TimeLockDetect);
            Buf[46] = (byte)(m_csCoolFanParam.TimeRestartMotor >> 8); // TimeRestartMotor       
            Buf[47] = (byte)(m_csCoolFanParam.TimeRestartMotor);
            Buf[48] = (byte)(m_csCoolFanParam.TimeOverCurrentRec >> 8); // TimeOverCurrentRec       
            Buf[49] = (byte)(m_csCoolFanParam.TimeOverCurrentRec);

            // The minimum speed is scaled with the pole pair and speed base, so editing either of
            // those also changes bytes 50-51.
            UInt16 MinSpeedRPM = cs.CalcMinSpeedRPM(m_csCoolFanParam.MinSpeedRPM,m_csCoolFanParam.PolePair, SpeedBase);
            Buf[50] = (byte)(MinSpeedRPM >> 8);     // MinSpeedRPM
            Buf[51] = (byte)(MinSpeedRPM);

            UInt16 LeadAngleDutyMin = cs.Q15_w(m_csCoolFanParam.LeadAngleDutyMin);
            Buf[52] = (byte)(LeadAngleDutyMin >> 8);     // Advance Angle Duty to +90deg(Negative)
            Buf[53] = (byte)(LeadAngleDutyMin);

            UInt16 LeadAngleDutyMax = cs.Q15_w(m_csCoolFanParam.LeadAngleDutyMax);
            Buf[54] = (byte)(LeadAngleDutyMax >> 8);     // Advance Angle Duty to -90deg(Positive)
            Buf[55] = (byte)(LeadAngleDutyMax);

            Buf[56] = (byte)(m_csCoolFanParam.LeadAngleCycleCnt >> 8);     // Advance Angle Duty Cnt
            Buf[57] = (byte)(m_csCoolFanParam.LeadAngleCycleCnt);

            // The lead-angle slope comes from all four lead-angle settings together.
            // UpdateLeadAngleCurveParam computes its own slope from the same four settings to plot
            // the curve.
            int nLeadAngleSlopeD = cs.CalcLeadAngleSlopeD(m_csCoolFanParam.LeadAngleDutyMax, m_csCoolFanParam.LeadAngleDutyMin,
                                                           m_csCoolFanParam.LeadAngleMax, m_csCoolFanParam.LeadAngleMin);

            Buf[58] = (byte)(nLeadAngleSlopeD >> 8);
            Buf[59] = (byte)(nLeadAngleSlopeD);

            // Speed Curve
            int nSpeedCurveBeginVal = 0, nSpeedCurveOffsetVal = 0, nSpeedCurveSlopeQVal = 0;
            // The loop mode used for the curve encoding comes from the radio button, not from
            // ControlMode. Reading a WPF control ties CalcParams to the UI thread, because another
            // thread would get InvalidOperationException.
            bool bOpenLoop = (bool)rb_OpenLoop.IsChecked;
            // Begin_1
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(0, m_SpeedCurvePoints);
            Buf[60] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[0]
            Buf[61] = (byte)(nSpeedCurveBeginVal);

            // Offset and slope depend on the loop mode and SpeedBase, so the same points can
            // encode differently for open and closed loop.
            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 0, m_SpeedCurvePoints, SpeedBase);
            Buf[62] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[0]
            Buf[63] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 0, m_SpeedCurvePoints, SpeedBase);
            Buf[64] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[0]
            Buf[65] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_2
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(1, m_SpeedCurvePoints);
            Buf[66] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[1]
            Buf[67] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 1, m_SpeedCurvePoints, SpeedBase);
            Buf[68] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[1]
            Buf[69] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 1, m_SpeedCurvePoints, SpeedBase);
            Buf[70] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[1]
            Buf[71] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_3
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(2, m_SpeedCurvePoints);
            Buf[72] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[2]
            Buf[73] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 2, m_SpeedCurvePoints, SpeedBase);
            Buf[74] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[2]
            Buf[75] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 2, m_SpeedCurvePoints, SpeedBase);
            Buf[76] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[2]
            Buf[77] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_4
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(3, m_SpeedCurvePoints);
            Buf[78] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[3]
            Buf[79] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 3, m_SpeedCurvePoints, SpeedBase);
            Buf[80] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[3]
            Buf[81] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 3, m_SpeedCurvePoints, SpeedBase);
            Buf[82] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[3]
            Buf[83] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_5
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(4, m_SpeedCurvePoints);
            Buf[84] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[4]
            Buf[85] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 4, m_SpeedCurvePoints, SpeedBase);
            Buf[86] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[4]
            Buf[87] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 4, m_SpeedCurvePoints, SpeedBase);
            Buf[88] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[4]
            Buf[89] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_6
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(5, m_SpeedCurvePoints);
            Buf[90] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[5]
            Buf[91] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 5, m_SpeedCurvePoints, SpeedBase);
            Buf[92] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[5]
            Buf[93] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 5, m_SpeedCurvePoints, SpeedBase);
            Buf[94] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[5]
            Buf[95] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_7
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(6, m_SpeedCurvePoints);
            Buf[96] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[6]
            Buf[97] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 6, m_SpeedCurvePoints, SpeedBase);
            Buf[98] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[6]
            Buf[99] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 6, m_SpeedCurvePoints, SpeedBase);
            Buf[100] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[6]
            Buf[101] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_8
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(7, m_SpeedCurvePoints);
            Buf[102] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[7]
            Buf[103] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 7, m_SpeedCurvePoints, SpeedBase);
            Buf[104] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[7]
            Buf[105] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 7, m_SpeedCurvePoints, SpeedBase);
            Buf[106] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[7]
            Buf[107] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_9
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(8, m_SpeedCurvePoints);
            Buf[108] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[8]
            Buf[109] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 8, m_SpeedCurvePoints, SpeedBase);
            Buf[110] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[8]
            Buf[111] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 8, m_SpeedCurvePoints, SpeedBase);
            Buf[112] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[8]
            Buf[113] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_10 
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(9, m_SpeedCurvePoints);
            Buf[114] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[9]
            Buf[115] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 9, m_SpeedCurvePoints, SpeedBase);
            Buf[116] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[9]
            Buf[117] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 9, m_SpeedCurvePoints, SpeedBase);
            Buf[118] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[9]
            Buf[119] = (byte)(nSpeedCurveSlopeQVal);

            //Begin_11
            nSpeedCurveBeginVal = cs.GetSpeedCurveBeginVal(10, m_SpeedCurvePoints);
            Buf[120] = (byte)(nSpeedCurveBeginVal >> 8);     // SpeedCurveBeginVal[10]
            Buf[121] = (byte)(nSpeedCurveBeginVal);

            nSpeedCurveOffsetVal = cs.GetSpeedCurveOffsetVal(bOpenLoop, 10, m_SpeedCurvePoints, SpeedBase);
            Buf[122] = (byte)(nSpeedCurveOffsetVal >> 8);     // SpeedCurveOffsetVal[10]
            Buf[123] = (byte)(nSpeedCurveOffsetVal);

            nSpeedCurveSlopeQVal = cs.GetSpeedCurveSlopeQVal(bOpenLoop, 10, m_SpeedCurvePoints, SpeedBase);
            Buf[124] = (byte)(nSpeedCurveSlopeQVal >> 8);     // SpeedCurveSlopeQVal[10]
            Buf[125] = (byte)(nSpeedCurveSlopeQVal);

            // Calc
            UInt32 nPWMDDR_K = cs.CalcPWMDDR_K(fPwmFreq);
            Buf[126] = (byte)(nPWMDDR_K >> 24);
            Buf[127] = (byte)(nPWMDDR_K >> 16);
            Buf[128] = (byte)(nPWMDDR_K >> 8);
            Buf[129] = (byte)(nPWMDDR_K);

            UInt32 nSPEED_K = cs.CalcSPEED_K(m_csCoolFanParam.PolePair, SpeedBase);
            Buf[130] = (byte)(nSPEED_K >> 24);
            Buf[131] = (byte)(nSPEED_K >> 16);
            Buf[132] = (byte)(nSPEED_K >> 8);
            Buf[133] = (byte)(nSPEED_K);
            // Kept so that SetDisplayVal converts later values with the constant that matches the
            // last packed block.
            SPEED_K = nSPEED_K;

            // 参数有效标志位
            Buf[0xFF] = m_csCoolFanParam.ParamValidEn;

            // 输出到目标buf
            int i = index;

            // Copies positions index through Length-1 of the work buffer to the same positions in
            // pbyTgtBuf, stopping early at the end of either buffer. GetData passes 0 and 256,
            // which copies the whole block.
            for (; i < Length; i++)
            {
                if (i >= Buf.Length || i >= pbyTgtBuf.Length) break;
                pbyTgtBuf[i] = Buf[i];
            }

            // 0 means the block was built and copied. 1 comes only from the argument check at the
            // top.
            return 0;
        }

        #endregion

        #region public interface
        /// <summary>
        /// 对外提供获取格式化（下载到Flash或者发送ControlBoard芯片）过的数据，该函数无需参数
        /// </summary>
        /// <returns>格式化过的参数，byte数组</returns>
        public byte[] GetData()
        {
            // A fresh zeroed 256-byte buffer on each call, so positions CalcParams never assigns
            // come back as 0.
            byte[] Buf = new byte[BUF_SIZE];

            // As a side effect, this also refreshes SPEED_K, which SetDisplayVal depends on.
            CalcParams(Buf, 0, Buf.Length);

            return Buf;
        }

        /// <summary>
        /// 对外提供获取控件参数对象，设置参数后可由该函数获取
        /// </summary>
        /// <returns>控件上设置的原始参数</returns>
        public object GetParam()
        {
            int i = 0;
            // Copies the grid table into the Input1..Input11 and Output1..Output11 fields before
            // returning the object. Rows past the eleventh are ignored, and a table with fewer
            // rows leaves the remaining fields as they were.
            int nCount = dtSpeedCurve.Rows.Count;

            for (i = 0; i < nCount; i++)
            {
                switch(i)
                {
                    case 0:
                        // Cells are stored as text and converted here: inputs to byte, outputs to
                        // UInt16. Convert throws on values outside those ranges. The validation
                        // limits of 0-100 and 0-65535 keep edited cells inside them.
                        m_csCoolFanParam.Input1 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output1 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 1:
                        m_csCoolFanParam.Input2 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output2 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 2:
                        m_csCoolFanParam.Input3 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output3 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 3:
                        m_csCoolFanParam.Input4 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output4 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 4:
                        m_csCoolFanParam.Input5 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output5 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 5:
                        m_csCoolFanParam.Input6 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output6 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 6:
                        m_csCoolFanParam.Input7 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output7 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 7:
                        m_csCoolFanParam.Input8 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output8 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 8:
                        m_csCoolFanParam.Input9 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output9 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 9:
                        m_csCoolFanParam.Input10 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output10 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                    case 10:
                        m_csCoolFanParam.Input11 = System.Convert.ToByte(dtSpeedCurve.Rows[i].ItemArray[0]);
                        m_csCoolFanParam.Output11 = System.Convert.ToUInt16(dtSpeedCurve.Rows[i].ItemArray[1]);
                        break;
                }
            }

            // The returned object is the field itself, so later edits in the control keep changing
            // it.
            return m_csCoolFanParam;
        }
        
        /// <summary>
        /// 控件对应结构体与控件的绑定参数，需要将对象输入并刷新控件上
        /// </summary>
        /// <param name="obj">CSCoolFan_58类型对象</param>
        public void SetParam(object obj)
        {
            try
            {
                // An argument that is not a CSCoolFan_58 leaves the field null; the next member
                // access then throws and the catch below logs it. UpdateNudCtrlValue and
                // UpdateRadioBtn can trigger the controls' change handlers, which write values
                // back into this same object.
                m_csCoolFanParam = obj as CSCoolFan_58;
                SetParamBinding();
                UpdateNudCtrlValue();
                UpdateRadioBtn();

                DataTable dtTmp;
                DataRow dr;
                int i = 0;
                // The row count is taken before any table is rebuilt, so the restored curve keeps
                // the current number of rows, which is 11 after InitSpeedCurveDgv.
                int nCount = dtSpeedCurve.Rows.Count;

                // By now UpdateRadioBtn has selected the loop-mode button that matches
                // ControlMode. Clone copies only the column schema. The matching mode table is
                // cleared and then replaced by the rows built below.
                if (m_csCoolFanParam.ControlMode == 0)
                {
                    dtTmp = dtSpeedCurve_OL.Clone();
                    dtSpeedCurve_OL.Clear();
                }
                else
                {
                    dtTmp = dtSpeedCurve_CL.Clone();
                    dtSpeedCurve_CL.Clear();
                }

 
                // Row i takes Input(i+1) and Output(i+1). A row index past 10 matches no case and
                // is added as an empty row.
                for (i = 0; i < nCount; i++)
                {
                    dr = dtTmp.NewRow();
                    switch (i)
                    {
                        case 0:
                            dr[0] = m_csCoolFanParam.Input1;
                            dr[1] = m_csCoolFanParam.Output1;
                            break;
                        case 1:
                            dr[0] = m_csCoolFanParam.Input2;
                            dr[1] = m_csCoolFanParam.Output2;
                            break;
                        case 2:
                            dr[0] = m_csCoolFanParam.Input3;
                            dr[1] = m_csCoolFanParam.Output3;
                            break;
                        case 3:
                            dr[0] = m_csCoolFanParam.Input4;
                            dr[1] = m_csCoolFanParam.Output4;
                            break;
                        case 4:
                            dr[0] = m_csCoolFanParam.Input5;
                            dr[1] = m_csCoolFanParam.Output5;
                            break;
                        case 5:
                            dr[0] = m_csCoolFanParam.Input6;
                            dr[1] = m_csCoolFanParam.Output6;
                            break;
                        case 6:
                            dr[0] = m_csCoolFanParam.Input7;
                            dr[1] = m_csCoolFanParam.Output7;
                            break;
                        case 7:
                            dr[0] = m_csCoolFanParam.Input8;
                            dr[1] = m_csCoolFanParam.Output8;
                            break;
                        case 8:
                            dr[0] = m_csCoolFanParam.Input9;
                            dr[1] = m_csCoolFanParam.Output9;
                            break;
                        case 9:
                            dr[0] = m_csCoolFanParam.Input10;
                            dr[1] = m_csCoolFanParam.Output10;
                            break;
                        case 10:
                            dr[0] = m_csCoolFanParam.Input11;
                            dr[1] = m_csCoolFanParam.Output11;
                            break;
                    }
                    dtTmp.Rows.Add(dr);
                }

                // The grid table and the mode table each get their own copy, so later grid edits
                // do not alter the stored mode table until CellEndEdit copies them back.
                dtSpeedCurve = dtTmp.Copy();

                if (m_csCoolFanParam.ControlMode == 0)
                    dtSpeedCurve_OL = dtSpeedCurve.Copy();
                else
                    dtSpeedCurve_CL = dtSpeedCurve.Copy();

                // Rebinding the grid also redraws the curve from the new table.
                UpdateSpeedCurveDgv();
            }
            catch (Exception e1)
            {
                // Any failure above, including a NumericUpDown value outside its allowed range, is
                // logged rather than shown. Controls updated before the failure keep their new
                // values.
                LOG.Write(e1.ToString());
            }

        }

        public void SetDisplayVal(Int16[] pBuf)
        {
            // Builds a 16-bit value with pBuf[0] as the high byte and pBuf[1] as the low byte.
            Int16 val = (Int16)(((UInt16)pBuf[0] << 8) | pBuf[1]);

            UInt16 TgtSpeed = 0;
            // 按照公式计算TargerSpeed
            if (val != 0)
            {
                // TgtSpeed = round(SPEED_K / val / 32767 × SpeedBase). For example, SPEED_K
                // 32,767,000 and val 1000 give 32767; dividing by PWM_Q gives 1.0, and multiplying
                // by SpeedBase 10000 gives 10000. A val of 0 skips the division and stores 0.
                UInt16 SpeedBase = m_csCoolFanParam.SpeedBase;
                float a = (float)SPEED_K / (float)val;
                TgtSpeed = (UInt16)(Math.Round(a/PWM_Q*SpeedBase,0));
            }
            m_csCoolFanParam.TgtSpeed = TgtSpeed;
        }
        #endregion

        #region useless and ~self~ function
        /// <summary>
        /// Pushes object values into the WinForms NumericUpDown controls, which SetParamBinding
        /// does not cover. A changed Value can raise the control's ValueChanged handler, which
        /// writes the value back into the same field. A value outside a control's Minimum to
        /// Maximum range makes the setter throw ArgumentOutOfRangeException, which skips the
        /// remaining updates.
        /// </summary>
        private void UpdateNudCtrlValue()
        {
            nud_PwmFreq.Value = (Decimal)m_csCoolFanParam.PwmFreq;
            nud_FGMult.Value = (Decimal)m_csCoolFanParam.FGMult;
            nud_FGDivision.Value = (Decimal)m_csCoolFanParam.FGDivision;
            nud_SpeedBase.Value = (Decimal)m_csCoolFanParam.SpeedBase;
            nud_KP.Value = (Decimal)m_csCoolFanParam.KP;
            nud_KI.Value = (Decimal)m_csCoolFanParam.KI;
            nud_UKMax.Value = (Decimal)m_csCoolFanParam.UKMax;
            nud_UKMin.Value = (Decimal)m_csCoolFanParam.UKMin;
            nud_OffPwmDuty.Value = (Decimal)m_csCoolFanParam.OffPwmDuty;
            nud_OnPwmDuty.Value = (Decimal)m_csCoolFanParam.OnPwmDuty;
            nud_StartDuty.Value = (Decimal)m_csCoolFanParam.StartMotorDutyCycle;
            nud_TimeStartToRun.Value = (Decimal)m_csCoolFanParam.TimeStartToRun;
            nud_StartDutyLimit.Value = (Decimal)m_csCoolFanParam.StartDutyLimit;
            nud_IncDeltaSpd.Value = (Decimal)m_csCoolFanParam.IncDeltaSpd;
            nud_DecDeltaSpd.Value = (Decimal)m_csCoolFanParam.DecDeltaSpd;

            nud_TimeStartToRun.Value = (Decimal)m_csCoolFanParam.TimeStartToRun;
            nud_TimeLockDetect.Value = (Decimal)m_csCoolFanParam.TimeLockDetect;
            nud_TimeRestartMotor.Value = (Decimal)m_csCoolFanParam.TimeRestartMotor;

            nud_MinSpeedRPM.Value = (Decimal)m_csCoolFanParam.MinSpeedRPM;
            nud_TimeOverCurrentRec.Value = (Decimal)m_csCoolFanParam.TimeOverCurrentRec;
            // The lead-angle cycle count and RS use text boxes. Setting Text raises TextChanged
            // for the cycle count, while RS is parsed back only on Enter or when the box loses
            // focus.
            txtBox_LeadAngleCycleCnt.Text = m_csCoolFanParam.LeadAngleCycleCnt.ToString();

            textBox_RS.Text = m_csCoolFanParam.RS.ToString();
            // Both current labels are computed from RS, so they are refreshed after RS is
            // displayed.
            ShowCurrentLimitValue();
            ShowOverCurrentValue();
        }

        /// <summary>
        /// Checks the button that matches each 0/1 field: zero selects the first button, any other
        /// value the second. When the button was not already checked, its Checked handler writes 0
        /// or 1 back, so a stored value such as 2 becomes 1. Checking rb_OpenLoop or rb_CloseLoop
        /// also swaps dtSpeedCurve to that mode's table.
        /// </summary>
        private void UpdateRadioBtn()
        {
            if (m_csCoolFanParam.OperationVoltage == 0)
                rb_RatedVoltage12V.IsChecked = true;
            else
                rb_RatedVoltage48V.IsChecked = true;

            if (m_csCoolFanParam.ControlMode == 0)
                rb_OpenLoop.IsChecked = true;
            else
                rb_CloseLoop.IsChecked = true;

            if (m_csCoolFanParam.HallMode == 0)
                rb_HallIC.IsChecked = true;
            else
                rb_HallElement.IsChecked = true;

            if (m_csCoolFanParam.EnCurLimit == 0)
                rb_CurLimitDisable.IsChecked = true;
            else
                rb_CurLimitEnable.IsChecked = true;

            if (m_csCoolFanParam.EnableOverCurrent == 0)
                rb_EnOverCurrent0.IsChecked = true;
            else
                rb_EnOverCurrent1.IsChecked = true;

            if (m_csCoolFanParam.PwmFreqRange == 0) 
                rb_PwmLt800.IsChecked = true;
            else
                rb_PwmGt800.IsChecked = true;
        }

        /// <summary>
        /// Each NumericUpDown handler returns while no parameter object is set, then casts the
        /// decimal Value to the field's type. A cast to an integer type drops the fraction, so 25.7
        /// becomes 25.
        /// </summary>
        private void nud_PwmFreq_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.PwmFreq = (UInt16)(sender as NumericUpDown).Value;
        }
        /// <summary>
        /// Byte fields throw OverflowException when Value is above 255, because decimal-to-byte
        /// casts check the range.
        /// </summary>
        private void nud_FGMult_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.FGMult = (byte)(sender as NumericUpDown).Value;
        }
        private void nud_FGDivision_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.FGDivision = (byte)(sender as NumericUpDown).Value;
        }
        /// <summary>
        /// SpeedBase feeds MinSpeedRPM, the speed-curve encoding, SPEED_K and SetDisplayVal, so a
        /// change here alters several parts of the next packed block.
        /// </summary>
        private void nud_SpeedBase_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.SpeedBase = (UInt16)(sender as NumericUpDown).Value;
        }
        /// <summary>
        /// Float fields receive the decimal converted to float, which rounds away digits beyond
        /// float precision.
        /// </summary>
        private void nud_KP_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.KP = (float)(sender as NumericUpDown).Value;
        }
        private void nud_KI_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.KI = (float)(sender as NumericUpDown).Value;
        }
        private void nud_UKMax_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.UKMax = (float)(sender as NumericUpDown).Value;
        }
        private void nud_UKMin_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.UKMin = (float)(sender as NumericUpDown).Value;
        }
        private void nud_StartMotorDutyCycle_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.StartMotorDutyCycle = (float)(sender as NumericUpDown).Value;
        }
        private void nud_IncDeltaSpd_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.IncDeltaSpd = (float)(sender as NumericUpDown).Value;
        }
        private void nud_DecDeltaSpd_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.DecDeltaSpd = (float)(sender as NumericUpDown).Value;
        }
        private void nud_MaxDutyCycle_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.MaxDutyCycle = (float)(sender as NumericUpDown).Value;
        }
        private void nud_FullDutyCycle_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.FullDutyCycle = (float)(sender as NumericUpDown).Value;
        }
        private void nud_TimeStartToRun_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.TimeStartToRun = (UInt16)(sender as NumericUpDown).Value;
        }
        private void nud_TimeLockDetect_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.TimeLockDetect = (UInt16)(sender as NumericUpDown).Value;
        }
        private void nud_TimeRestartMotor_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.TimeRestartMotor = (UInt16)(sender as NumericUpDown).Value;
        }

        /// <summary>
        /// Sets ControlMode and shows a fresh copy of the open-loop table. The null checks skip the
        /// swap if the button fires before the constructor has built the tables. Edits made in the
        /// other mode were already saved into its own table by CellEndEdit.
        /// </summary>
        private void rb_OpenLoop_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.ControlMode = 0;
            if (dtSpeedCurve != null && dtSpeedCurve_OL != null && dtSpeedCurve_CL != null)
            {
                dtSpeedCurve = dtSpeedCurve_OL.Copy();
                UpdateSpeedCurveDgv();
            }

        }

        /// <summary>
        /// Mirror of rb_OpenLoop_Checked for the closed-loop table, whose second column is a target
        /// speed in rpm.
        /// </summary>
        private void rb_CloseLoop_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.ControlMode = 1;
            if (dtSpeedCurve != null && dtSpeedCurve_OL != null && dtSpeedCurve_CL != null)
            {
                dtSpeedCurve = dtSpeedCurve_CL.Copy();
                UpdateSpeedCurveDgv();
            }
        }
        /// <summary>
        /// 界面大tab切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
        #endregion


        #region Speed Curve, Hall Off/On setting etc.
        
        /// <summary>
        /// 对数据表进行修改时判断合法性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_SpeedCurve_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Runs before a typed value is committed. Setting e.Cancel keeps the cell in edit
            // mode, and the row's ErrorText shows the message. ErrorText is cleared first, so a
            // corrected entry removes the older error.
            string strNewValue = e.FormattedValue.ToString();
            string strErrorMsg = "";
            int nNewValue = 0;
            int retVal = 0;
            DataGridView dgv = (DataGridView)(sender);

            // The message uses 1-based positions, so cell (0,1) is reported as Row[1], Column[2].
            strErrorMsg = String.Format("Value:{0:s}.\r\nPosition: Row[{1:d}], Column[{2:d}].\r\n",
                e.FormattedValue.ToString(), e.RowIndex + 1, e.ColumnIndex + 1);

            dgv.Rows[e.RowIndex].ErrorText = "";
            
            // Non-integer text such as 12.5 or an empty cell is rejected before any range check.
            if (!int.TryParse(strNewValue, out nNewValue))
            {
                e.Cancel = true;
                strErrorMsg += "The input is not in the correct format!";
                dgv.Rows[e.RowIndex].ErrorText = strErrorMsg;
                retVal = 1;
            }
            else
            {
                bool bOpenLoop = (bool)rb_OpenLoop.IsChecked;

                // In open loop both columns are limited to 0-100. In closed loop only the input
                // column is 0-100, and the speed column allows 0-65535, which matches the UInt16
                // conversion in GetParam.
                if ((bOpenLoop) || (!bOpenLoop && e.ColumnIndex == 0))
                {
                    if (nNewValue < 0 || nNewValue > 100)
                    {
                        e.Cancel = true;
                        strErrorMsg += "The input value range is between 0 and 100.";
                        dgv.Rows[e.RowIndex].ErrorText = strErrorMsg;
                        retVal = 2;
                    }
                }
                else if (!bOpenLoop && e.ColumnIndex == 1)
                {
                    if (nNewValue < 0 || nNewValue > 65535)
                    {
                        e.Cancel = true;
                        strErrorMsg += "The input value range is between 0 and 65535.";
                        dgv.Rows[e.RowIndex].ErrorText = strErrorMsg;
                        retVal = 2;
                    }
                }
            }
        }
        /// <summary>
        /// 对数据表修改完成后，刷新DataTable，界面上的控件数值已经刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_SpeedCurve_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            dgv.RefreshEdit();

            // The grid is bound to dtSpeedCurve, so this reads the same table with the edit
            // applied. AcceptChanges then marks its rows as unchanged.
            dtSpeedCurve = dgv.DataSource as DataTable;
            dtSpeedCurve.AcceptChanges();

            // The edited table is copied into the mode selected on screen, so switching modes and
            // back restores these edits.
            if ((bool)rb_OpenLoop.IsChecked)
                dtSpeedCurve_OL = dtSpeedCurve.Copy();
            else
                dtSpeedCurve_CL = dtSpeedCurve.Copy();

            // Redraws from the edited rows. The point collection must already hold as many entries
            // as the table has rows.
            UpdateSpeedCurve();
        }

        private void InitDataTable_OpenLoop()
        {
            int i = 0;
            DataRow dr;
            byte[] nInput = new byte[11] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
            byte[] nOutput = new byte[11] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

            // The loop overwrites both arrays with i × 10, giving 0, 10, ..., 100, the same values
            // as the initializers.
            for (i = 0; i < nInput.Length; i++)
            {
                nInput[i] = (byte)(i * 10);
                nOutput[i] = (byte)(i * 10);
            }

            dtSpeedCurve_OL = new DataTable();
            // Columns added by name only are string columns, so cell values are kept as text.
            // Readers parse them with int.Parse or Convert rather than casting.
            dtSpeedCurve_OL.Columns.Add("Input(%)");
            dtSpeedCurve_OL.Columns.Add("Output(%)");

            for (i = 0; i < nInput.Length; i++)
            {
                dr = dtSpeedCurve_OL.NewRow();
                dr["Input(%)"] = nInput[i];
                dr["Output(%)"] = nOutput[i];
                dtSpeedCurve_OL.Rows.Add(dr);
            }
        }

        private void InitDataTable_CloseLoop()
        {
            int i = 0;
            DataRow dr;
            byte[] nInput = new byte[11] { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
            UInt16[] nTgtSpeed = new UInt16[11] { 0, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 };

            for (i = 0; i < nInput.Length; i++)
            {
                nInput[i] = (byte)(i * 10);
                // Target speeds are Input% of 10000: 0, 1000, 2000, ..., 10000. These replace the
                // initializer values.
                nTgtSpeed[i] = (UInt16)Math.Round(nInput[i] / 100.0 * 10000,0);
            }

            dtSpeedCurve_CL = new DataTable();
            dtSpeedCurve_CL.Columns.Add("Input(%)");
            // The second column's name differs between modes, so code that reads the active table
            // uses column positions, not names.
            dtSpeedCurve_CL.Columns.Add("TargetSpeed(rpm)");

            for (i = 0; i < nInput.Length; i++)
            {
                dr = dtSpeedCurve_CL.NewRow();
                dr["Input(%)"] = nInput[i];
                dr["TargetSpeed(rpm)"] = nTgtSpeed[i];
                dtSpeedCurve_CL.Rows.Add(dr);
            }
        }

        private void InitSpeedCurvePoints()
        {
            // Builds a new collection with one point per row. Point is a struct, so reusing one
            // variable still adds independent values.
            m_SpeedCurvePoints = new PointCollection();
            Point point = new Point();

            for (int i = 0; i < dtSpeedCurve.Rows.Count; i++)
            {
                // int.Parse throws on a non-integer cell. CellValidating keeps edited cells to
                // integers.
                point.X = int.Parse(dtSpeedCurve.Rows[i].ItemArray[0].ToString());
                point.Y = int.Parse(dtSpeedCurve.Rows[i].ItemArray[1].ToString());

                m_SpeedCurvePoints.Add(point);
            }
        }

        private void InitSpeedCurveDgv(bool bOpenLoop)
        {
            // Rebuilds both mode tables from their defaults, discarding earlier edits in both
            // modes, then binds a copy of the requested one to the grid.
            InitDataTable_OpenLoop();
            InitDataTable_CloseLoop();

            if (bOpenLoop)
                dtSpeedCurve = dtSpeedCurve_OL.Copy();
            else
                dtSpeedCurve = dtSpeedCurve_CL.Copy();

            // Points are rebuilt here because UpdateSpeedCurve only overwrites existing entries.
            InitSpeedCurvePoints();

            DataGridView dgv = dgv_SpeedCurve;

            dgv.DataSource = dtSpeedCurve;

            dgv.BackgroundColor = System.Drawing.Color.FromArgb(255, 229, 229, 229);
            // With no new-row line, the table keeps the eleven rows that CalcParams and GetParam
            // index.
            dgv.AllowUserToAddRows = false;

            dgv.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(255, 188, 188, 188);
            dgv.BorderStyle = System.Windows.Forms.BorderStyle.None;

            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgv.ColumnHeadersHeight = 30;

            // Row height scales with screen DPI. At 144 DPI the factor is 1.5 and 29 × 1.5 = 43.5,
            // which Convert.ToInt32 rounds to the even value 44.
            DataGridViewRow DgvRow = dgv.RowTemplate;
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(dgv.Handle);
            double dpiX = g.DpiX / 96;
            g.Dispose();
            DgvRow.Height = System.Convert.ToInt32(29 * dpiX);

        }
        /// <summary>
        /// 对数据表进行修改后，刷新MainPoints集合，然后刷新曲线控件
        /// </summary>
        private void UpdateSpeedCurveDgv()
        {
            // The grid must be rebound whenever dtSpeedCurve is replaced by a copy; otherwise it
            // keeps showing the previous table object.
            dgv_SpeedCurve.DataSource = dtSpeedCurve;
            UpdateSpeedCurve();
        }

        private void UpdateSpeedCurve()
        {
            // Overwrites points by index instead of rebuilding, so a table row beyond the
            // collection's length throws ArgumentOutOfRangeException.
            Point point = new Point();

            for (int i = 0; i < dtSpeedCurve.Rows.Count; i++)
            {
                point.X = int.Parse(dtSpeedCurve.Rows[i].ItemArray[0].ToString());
                point.Y = int.Parse(dtSpeedCurve.Rows[i].ItemArray[1].ToString());

                m_SpeedCurvePoints[i] = point;
            }

            InitSpeedCurve();
        }

        /// <summary>
        /// 根据m_SpeedCurvePoints画曲线
        /// </summary>
        private void InitSpeedCurve()
        {
            // Builds a new DrawCurve on each call and sets it as cc_SpeedCurve's content. An empty
            // point list returns before anything is replaced, leaving the previous curve.
            DrawCurve dc = new DrawCurve();

            if (!(m_SpeedCurvePoints.Count > 0)) return;

            dc.XUnitStr = "%";

            // The Y unit follows the on-screen radio button, not ControlMode.
            if((bool)rb_OpenLoop.IsChecked)
                dc.YUnitStr = "%";
            else
                dc.YUnitStr = "rpm";

            // Axis maxima start at the first point and grow to the largest X and Y. With the
            // default closed-loop table, that is X 100 and Y 10000.
            dc.XMax = m_SpeedCurvePoints[0].X;
            dc.YMax = m_SpeedCurvePoints[0].Y;

            foreach (Point p in m_SpeedCurvePoints)
            {
                if (dc.XMax < p.X) dc.XMax = p.X;
                if (dc.YMax < p.Y) dc.YMax = p.Y;
            }

            dc.Points = m_SpeedCurvePoints;
            dc.SetSolidPen(Brushes.Yellow, 1);
            dc.SetDashPen(Brushes.LightGray, 1);
            dc.SetAxisPen(Brushes.Yellow, 1);
            dc.SetTextPen(Brushes.LightBlue, 1);
            cc_SpeedCurve.Content = dc;
        }

        private void InitLeadAngleCurve(PointCollection points)
        {
            // Unlike the speed curve, this sets both minimum and maximum on each axis because lead
            // angles can be negative; the defaults give Y from -28 to -7.
            DrawCurve dc = new DrawCurve();

            if (!(points.Count > 0)) return;

            dc.XUnitStr = "%";

            dc.YUnitStr = "";

            dc.XMax = points[0].X;
            dc.XMin = points[0].X;

            foreach (Point p in points)
            {
                if (p.X > dc.XMax) dc.XMax = p.X;
                if (p.X < dc.XMin) dc.XMin = p.X;
            }

            dc.YMax = points[0].Y;
            dc.YMin = points[0].Y;

            foreach (Point p in points)
            {
                if (p.Y > dc.YMax) dc.YMax = p.Y;
                if (p.Y < dc.YMin) dc.YMin = p.Y;
            }

            dc.Points = points;
            dc.SetSolidPen(Brushes.Bisque, 2);
            dc.SetDashPen(Brushes.Gray, 1);
            dc.SetAxisPen(Brushes.LightGray, 1);
            cc_LeadAngleCurve.Content = dc;
        
        }

        private void btn_ResetSpeedCurve_Click(object sender, RoutedEventArgs e)
        {
            // EndEdit commits any open cell edit before the table is replaced.
            dgv_SpeedCurve.EndEdit();
            // Resets both modes' tables and then draws, because InitSpeedCurveDgv does not draw by
            // itself.
            InitSpeedCurveDgv((bool)rb_OpenLoop.IsChecked);     // false 为 CloseLoop
            InitSpeedCurve();
        }

        private void btn_RefreshSpeedCurve_Click(object sender, RoutedEventArgs e)
        {
            // Commits the open edit, then redraws from dtSpeedCurve without touching the stored
            // mode tables.
            dgv_SpeedCurve.EndEdit();
            UpdateSpeedCurve();
        }

        private void btn_Test_Click(object sender, RoutedEventArgs e)
        {
            byte[] Buf = new byte[255];
            
            CalcParams(Buf, 0, Buf.Length);

            String str = "ControlMode:" + m_csCoolFanParam.ControlMode;

            if((bool)rb_OpenLoop.IsChecked)
                str += ", OL is checked.";
            else
            {
                if ((bool)rb_CloseLoop.IsChecked)
                    str += ", CL is checked.";
                else
                    str+=".";
            }
        }

        /// <summary>
        /// 将鼠标移动的位置点换算为该曲线真正的坐标，并输出坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_Curve_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Expects the grid's first child to be the ContentControl that holds a DrawCurve.
            Grid grid = sender as Grid;
            ContentControl cc = grid.Children[0] as ContentControl;
            DrawCurve dc = cc.Content as DrawCurve;

            Point mousePosition = e.GetPosition(cc);

            if (mousePosition.X < 0 || mousePosition.Y < 0) return;

            // Maps mouse X into input units, taking the plot as 90% of the control width. With
            // width 400 the plot is 360 wide, so X 180 with XMax 100 gives 50.
            double mouseValX = mousePosition.X / (cc.RenderSize.Width * 0.9) * dc.XMax;

            // Values above 100 or below 0 become 0 rather than being clamped; others are floored
            // to a whole percent.
            if (mouseValX > 100 || mouseValX < 0) mouseValX = 0;
            else
                mouseValX = Math.Floor(mouseValX);

            // Y is interpolated from m_SpeedCurvePoints, not read from the drawn pixels.
            double mouseValY = GetPointY(new Point(mouseValX, 0));

            lb_Input.Content = String.Format("Input: {0:F0}%", mouseValX);
            
            if ((bool)rb_OpenLoop.IsChecked)
                lb_Output.Content = String.Format("Output: {0:F0}%", mouseValY);
            else
                lb_Output.Content = String.Format("TargetSpeed: {0:F0}rpm", mouseValY);
        }

        private double GetPointY(Point mousePos)
        {
            // Walks consecutive point pairs in list order, so the points must be sorted by X. It
            // returns 0 when there are fewer than two points or X lies beyond the last point. With
            // (0,0),(10,10),(20,30), X 15 skips the first pair and interpolates to 20 on the
            // second.
            double retVal = 0;
            int i = 0;
            int count = m_SpeedCurvePoints.Count;

            for (i = 0; i < count - 1; i++)
            {
                Point point1 = m_SpeedCurvePoints[i];
                Point point2 = m_SpeedCurvePoints[i + 1];

                //1.鼠标X值大于该线段的X2，认为线段已经远离（X大的点排在后面）
                //2.鼠标X正好在该线段端点上，直接把该点的Y作为返回
                //3.鼠标X在线段的上面，把X带到直线方程计算Y并返回
                if (mousePos.X > point2.X)
                {
                    continue;
                }
                if (mousePos.X == point1.X)
                {
                    retVal = point1.Y;
                    break;
                }
                if (mousePos.X == point2.X)
                {
                    retVal = point2.Y;
                    break;
                }
                retVal = PointYAtOneLine(point1, point2, mousePos.X);
                break;
            }
            return retVal;
        }

        //将某点的X坐标带入过两点的线性方程，返回Y值
        public double PointYAtOneLine(Point point1, Point point2, double x)
        {
            // Example: (10,10) and (20,30) give a = 2 and b = -10, so x = 15 gives 20.
            double y = 0;
            double a = 0;
            double b = 0;

            //1.线段垂直X轴，y随意选一个值返回即可，y轴上所有的点都合适，返回一个点即可
            //2.线段不垂直，布线y=a*x+b带点，直接返回计算结果即可
            if (point1.X == point2.X)
                y = point1.Y;
            else
            {
                a = (point2.Y - point1.Y) / (point2.X - point1.X);
                b = point1.Y - a * point1.X;
                y = a * x + b;
            }

            return y;
        }

        /// <summary>
        /// 在网格上画上横纵坐标
        /// </summary>
        private void DrawGridLines()
        {
            Grid grid = grid_Curve;

            for (int i = 0; i < grid.Height/2 * 0.8; i++)
            {
                Line line = new Line();
                line.Stroke = grid.Background;
                line.Fill = Brushes.LightSteelBlue;
                line.X1 = 0;
                line.Y1 = i * -1;
                line.X2 = grid.Width * 0.9;
                line.Y2 = i * -1;
                line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                line.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                line.StrokeThickness = 2;
                grid_Curve.Children.Add(line);
            }

            for (int i = 0; i < grid.Height/2; i++)
            {
                Line line = new Line();
                line.Stroke = grid.Background;
                line.Fill = Brushes.LightSteelBlue;
                line.X1 = 0;
                line.Y1 = i * 2;
                line.X2 = grid.Width * 0.9;
                line.Y2 = i * 2;
                line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                line.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                line.StrokeThickness = 2;
                grid_Curve.Children.Add(line);
            }

        }
        #endregion

        #region Lead Angle Control

        /// <summary>
        /// Each of the four lead-angle sliders redraws the whole lead-angle curve from the object's
        /// current values.
        /// </summary>
        private void sl_LeadAngleMin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateLeadAngleCurve();
        }

        private void sl_LeadAngleMax_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateLeadAngleCurve();
        }

        private void sl_LeadAngleDutyMin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateLeadAngleCurve();
        }

        private void sl_LeadAngleDutyMax_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateLeadAngleCurve();
        }

        private void UpdateLeadAngleCurveParam()
        {
            // Plots lead angle against input in 21 steps of 5%, from 0 to 100. Angles are scaled
            // to ±127 per 90° and duties to Q15. Inputs at or below the lower duty hold
            // LeadAngleMin, inputs at or above the upper duty hold LeadAngleMax, and inputs
            // between them are interpolated.
            int i;

            sbyte leadAngleMin = 0;
            sbyte leadAngleMax = 0;
            UInt16 leadAngleDutyMin = 0;
            UInt16 leadAngleDutyMax = 0;
            double dAngleSlopeD = 0;
            byte nStep = 21;

            double[] InputSpeed = new double[nStep];
            double[] LeadAngle = new double[nStep];
            double[] Qn = new double[nStep];

            for (i = 0; i < InputSpeed.Length; i++)
            {
                InputSpeed[i] = i * 5;
                Qn[i] = Q15(InputSpeed[i] / 100);
            }

            // The defaults -5 and -20 degrees give round(-7.06) = -7 and round(-28.2) = -28.
            leadAngleMin = (sbyte)Math.Round(m_csCoolFanParam.LeadAngleMin / 90.0 * 127, 0);
            leadAngleMax = (sbyte)Math.Round(m_csCoolFanParam.LeadAngleMax / 90.0 * 127, 0);
            // The defaults 0.2 and 0.8 give 6553 and 26214, since 0.8 × 32767 = 26213.6.
            leadAngleDutyMin = Q15(m_csCoolFanParam.LeadAngleDutyMin);
            leadAngleDutyMax = Q15(m_csCoolFanParam.LeadAngleDutyMax);

            // The slope is in duty units per angle step. With the defaults it is (26214 - 6553) /
            // (-28 - -7) = 19661 / -21 ≈ -936.2. Equal angles give 0, and the middle range then
            // plots 0.
            if (leadAngleMax != leadAngleMin)
                dAngleSlopeD = (float)(leadAngleDutyMax - leadAngleDutyMin) / (float)(leadAngleMax - leadAngleMin);
            else
                dAngleSlopeD = 0;

            for (i = 0; i < InputSpeed.Length; i++)
            {
                // With the defaults, inputs 0 to 20% hold LeadAngleMin. Q15(0.2) = 6553 equals
                // leadAngleDutyMin, so <= includes 20%.
                if (Qn[i] <= leadAngleDutyMin)
                {
                    LeadAngle[i] = leadAngleMin;
                }
                else if(Qn[i] >= leadAngleDutyMax)
                {
                    LeadAngle[i] = leadAngleMax;
                }
                else
                {
                    // At input 50%, Qn = 16384, so (16384 - 6553) / -936.2 - 7 ≈ -17.5, which
                    // rounds to -18.
                    if (dAngleSlopeD == 0)
                        LeadAngle[i] = 0;
                    else
                        LeadAngle[i] = Math.Round((Qn[i] - leadAngleDutyMin) / dAngleSlopeD + leadAngleMin,0);
                }
            }

            PointCollection points = new PointCollection();

            for (i = 0; i < InputSpeed.Length; i++)
            {
                points.Add(new Point(InputSpeed[i], LeadAngle[i]));
            }

            InitLeadAngleCurve(points);
        }

        private void UpdateLeadAngleCurve()
        {
            UpdateLeadAngleCurveParam();
        }

        /// <summary>用于将输入值转换输出为以15bit定标的整数值</summary>
        /// <param name="value">输入值</param>
        /// <returns>以15bit定标的整数</returns>
        private UInt16 Q15(double value)
        {
            // Rounds to the nearest integer, with halves going to the even neighbour: 0.5 × 32767
            // = 16383.5 becomes 16384.
            return (UInt16)(Math.Round(value * PWM_Q, 0));
        }
        #endregion

        private void tabItem_LeadAngleCurve_GotFocus(object sender, RoutedEventArgs e)
        {
            // Draws the lead-angle curve only while the content is still empty; later updates come
            // from the slider handlers.
            if (cc_LeadAngleCurve.Content == null)
                UpdateLeadAngleCurve();
        }

        private void tabItem_SpeedCurve_GotFocus(object sender, RoutedEventArgs e)
        {
            if (rb_OpenLoop != null && cc_SpeedCurve == null)
            {
                InitSpeedCurveDgv((bool)rb_OpenLoop.IsChecked);
                UpdateSpeedCurve();
            }
        }


        #region 酷风扇相关功能实现
        // 尾风检测时间，单位1s，0-62S
        private void nud_TailWindTime_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.TailWindTime = (UInt16)(sender as NumericUpDown).Value;
        }
         // 尾风速度阈值，单位1Hz
        private void nud_THWindSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.THWindSpeed = (UInt16)(sender as NumericUpDown).Value;
        }
         // 头风速度阈值，单位1Hz
        private void nud_HeadWindSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.HeadWindSpeed = (UInt16)(sender as NumericUpDown).Value;
        }

        private void nud_OffPwmDuty_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.OffPwmDuty = (float)(sender as NumericUpDown).Value;
        }
        // 开环状态下PWM的Duty比值：Q15格式表示，范围 0.0-1.0
        private void nud_OnPwmDuty_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.OnPwmDuty = (float)(sender as NumericUpDown).Value;
        }
        // 开环状态下PWM的Duty比值：Q15格式表示，范围 0.0-1.0
        private void nud_StartDuty_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.StartMotorDutyCycle = (float)(sender as NumericUpDown).Value;
        }
         // 启动周期中达到启动占空比的已上报FG波形个数
        private void nud_StartDutyCnt_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.StartDutyCnt = (byte)(sender as NumericUpDown).Value;
        }
        // 开环下跟随转速时的最下限的slope占空比
        private void nud_StartDutyLimit_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.StartDutyLimit = (float)(sender as NumericUpDown).Value;
        }
        // 开环控制条件下跟随转速变化的检查周期
        private void nud_RunStableCnt_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.RunStableCnt = (UInt16)(sender as NumericUpDown).Value;
        }
         // 开环控制条件下跟随转速变化的阈值
        private void nud_SpeedStableRpm_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.SpeedStableRPM = (UInt16)(sender as NumericUpDown).Value;
        }
        // 有效FG波形上报下限阈值，单位1RPM
        private void nud_MinSpeedRPM_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.MinSpeedRPM = (UInt16)(sender as NumericUpDown).Value;
        }
       
        private void nud_TimeOverCurrentRec_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null) return;
            m_csCoolFanParam.TimeOverCurrentRec = (UInt16)(sender as NumericUpDown).Value;
        }

        private void rb_HallIC_Checked(object sender, RoutedEventArgs e)
        {
            // HallMode 0 or 1 is what CalcParams stores in byte 2 of the block.
            m_csCoolFanParam.HallMode = 0;
        }

        private void rb_HallElement_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.HallMode = 1;
        }

        private void txtBox_LeadAngleCycleCnt_TextChanged(object sender, TextChangedEventArgs e)
        {
            UInt16 value;

            // Text that is not a whole number from 0 to 65535 leaves LeadAngleCycleCnt unchanged,
            // so the box can show text that differs from the stored value.
            if (UInt16.TryParse((sender as TextBox).Text, out value))
            {
                if (m_csCoolFanParam != null)
                {
                    m_csCoolFanParam.LeadAngleCycleCnt = value;
                }
            }
        }

        private void nud_RV_ValueChanged(object sender, EventArgs e)
        {
            if (m_csCoolFanParam == null)
                return;
        }

        private void sl_CurrentLimitValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ShowCurrentLimitValue();
        }

        private void ShowCurrentLimitValue()
        {
            // Shows the current limit in amperes as (CurrentLimitValue × 4.8 + 58) / (RS × 1000),
            // to three decimals. Step 2 with RS 0.1 gives 67.6 / 100 = 0.676 A. RS 0 shows 0A
            // instead of dividing.
            if (m_csCoolFanParam.RS == 0)
            {
                textBlock_CurrentLimitValue.Text = "0A";
            }
            else
            {
                double mv = m_csCoolFanParam.CurrentLimitValue * 4.8 + 58;
                float val = (float)(mv / (m_csCoolFanParam.RS * 1000));
                textBlock_CurrentLimitValue.Text = val.ToString("0.000") + "A";
            }
        }

        private void sl_OverCurrentValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ShowOverCurrentValue();
        }

        private void ShowOverCurrentValue()
        {
            // Looks up the slider index in a 16-entry table and divides by RS × 1000. Index 0 with
            // RS 0.1 gives 97 / 100 = 0.97 A. An index of 16 or more, or RS 0, shows 0A.
            float[] OverCurrentResistor = new float[16] {97, 116, 135, 154, 173, 192, 211, 230,
                                                  259, 288, 316, 345, 374, 402, 431, 460};
            if (m_csCoolFanParam.OverCurrentValue >= OverCurrentResistor.Length || m_csCoolFanParam.RS == 0)
            {
                textBlock_OverCurrValue.Text = "0A";
            }
            else
            {
                float val = OverCurrentResistor[m_csCoolFanParam.OverCurrentValue] / (m_csCoolFanParam.RS * 1000);
                textBlock_OverCurrValue.Text = val.ToString("0.00") + "A";
            }
        }
        #endregion

        #region Write e-fuse & Checksum
        private bool MergeParam2BinFile(byte[] buffer, string binFile, int fileOffset, int len)
        {
            // Overwrites len bytes of the file in place, starting at fileOffset. OpenOrCreate does
            // not truncate, so every other byte of the copied template is kept. Exceptions from
            // opening or writing reach the caller; otherwise it returns true.
            FileStream fs = new FileStream(binFile, FileMode.OpenOrCreate);
            BinaryWriter bw = new BinaryWriter(fs);
            const int _UNIT = 128;
            int writeSize = _UNIT;
            int i = 0;
            byte[] tmpBuffer = new byte[_UNIT];

            bw.BaseStream.Seek(fileOffset, SeekOrigin.Begin);

            while (i < len)
            {
                // Writes go through a 128-byte staging buffer. With len 256, each pass writes 128
                // bytes and two passes finish.
                writeSize = (tmpBuffer.Length <= len) ? tmpBuffer.Length : len;
              
                Array.Copy(buffer, i, tmpBuffer, 0, writeSize);
                
                bw.Write(tmpBuffer, 0, writeSize);

                i += writeSize;
            }

            bw.Close();
            fs.Close();

            return true;
        }

        // Generate New Bin file
        private void btn_Generate_Click(object sender, RoutedEventArgs e)
        {
            // Packs the current parameters, copies the template bin to a timestamped file and
            // overwrites the 256 bytes at 0x1680 with the block. The checksum that is shown and
            // stored in m_SrcCrcValue covers the whole new file, and Verify later sends it.
            byte[] buf = new byte[BUF_SIZE];
            UInt16 fileOffset = START_ADDR_COOLFAN_58;
            UInt16 len =BUF_SIZE;
            UInt16 crcVal = 0;
            bool blRet = true;

            string orgFileName = AppDomain.CurrentDomain.BaseDirectory + @"UserCode\CoolingFanCode_5821.bin";
            string newFileName = AppDomain.CurrentDomain.BaseDirectory + @"UserCode\FU5821_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bin";

            CalcParams(buf, 0, buf.Length);
            // A second click within the same second overwrites that second's file. A missing
            // template or a locked file is reported as a failed generation.
            try
            {
                System.IO.File.Copy(orgFileName, newFileName, true);
                blRet = MergeParam2BinFile(buf, newFileName, fileOffset, len);
            }
            catch (IOException)
            {
                blRet = false;
            }
           
            if (blRet)
            {
                // The CRC covers the full file length from offset 0, not just the parameter area.
                crcVal = CommonFunc.crc16_file(newFileName, 0, (int)new FileInfo(newFileName).Length);
                m_SrcCrcValue = crcVal;

                textBox_CodeFile.Text = newFileName;
                label_SrcCrc.Content = "Checksum: 0x" + crcVal.ToString("X4");
            }
            else
            {
                System.Windows.MessageBox.Show("Create bin file failed.","Error", MessageBoxButton.OK);
            }
           
        }

        // Open Bin file
        private void btn_Open_Click(object sender, RoutedEventArgs e)
        {
            string strPathName = "";
            UInt16 crcVal = 0;

            // Choosing an existing bin makes it the source for write and verify in place of any
            // generated one.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + @"UserCode";
            dlg.Filter = "Bin File(*.Bin,*.bin)|*.Bin;*.bin";
            dlg.RestoreDirectory = true;

            bool? result = dlg.ShowDialog();
            // Cancel returns with the previous file and checksum untouched. Past this point both
            // are cleared first, so a rejected file leaves no file selected.
            if (result == false)  return;

            strPathName = dlg.FileName;
            textBox_CodeFile.Text = "";
            label_SrcCrc.Content = "Checksum: 0x0000";

            // Only files of exactly 6144 bytes are accepted. The parameter area at offsets 5760 to
            // 6015 lies inside that size.
            if (CommonFunc.GetFileSize(strPathName) != 6144)
            {
                System.Windows.MessageBox.Show("The file size is not 6 KB. Please choose a new file.", "File Size Unmatch", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // This CRC becomes m_SrcCrcValue, which btn_Verify_Click passes to the main window.
            crcVal = CommonFunc.crc16_file(strPathName, 0, (int)new FileInfo(strPathName).Length);
            m_SrcCrcValue = crcVal;

            textBox_CodeFile.Text = strPathName;
            label_SrcCrc.Content = "Checksum: 0x" + crcVal.ToString("X4");
        }

        private void checkBox_EnableWritingMode_Checked(object sender, RoutedEventArgs e)
        {
            // The write and verify buttons are enabled only while the writing-mode box is checked.
            btn_WriteEfuse.IsEnabled = true;
            btn_Verify.IsEnabled = true;
        }

        private void checkBox_EnableWritingMode_Unchecked(object sender, RoutedEventArgs e)
        {
            btn_WriteEfuse.IsEnabled = false;
            btn_Verify.IsEnabled = false;
        }

        // Write E-fuse
        private void btn_WriteEfuse_Click(object sender, RoutedEventArgs e)
        {
            // Resets the result indicator to gray and clears the target CRC, then hands the file
            // path to the main window and starts the download there. The timer then polls until
            // the main window is no longer busy.
            ellipse_Verify.Fill = Brushes.Gray;
            textBlock_TargetCrc.Text = "";
            mainWindow.SetTgtCrcValue(0);
            mainWindow.UpdateWriteSrcBinFile(textBox_CodeFile.Text);
            mainWindow.Download();

            // The tick handler treats any value other than 2 as a write and updates the pass and
            // fail counters.
            m_OptionType = 1;   //写文件
            m_dTimer.Start();
        }

        // Verify
        private void btn_Verify_Click(object sender, RoutedEventArgs e)
        {
            ellipse_Verify.Fill = Brushes.Gray;
            textBlock_TargetCrc.Text = "CRC:";

            // An empty path stops before anything is sent to the main window; the indicator and
            // CRC label have already been reset.
            if (textBox_CodeFile.Text == "")
            {
                System.Windows.MessageBox.Show("please select a valid bin file.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            mainWindow.SetTgtCrcValue(0);
            
            mainWindow.UpdateWriteSrcBinFile(textBox_CodeFile.Text);
            // m_SrcCrcValue is the checksum from the last successful Generate or Open. It stays 0
            // until one of them succeeds.
            mainWindow.Verify(m_SrcCrcValue);

            m_OptionType = 2;   // 校验
            m_dTimer.Start();
        }

        // Timer
        private void m_dTimer_Tick(object sender, EventArgs e)
        {
            int TotalCnt = 0, PassedCnt = 0, FailedCnt = 0;

            // While the main window reports busy, the tick returns and the timer keeps running.
            // The result is read on the first tick after the operation ends.
            if (mainWindow.IsBwBusy())
            {
                return;
            }

            int nRet;
            // Verify shows the CRC read back from the target and uses the operation status. A
            // write uses the download status and updates the counters.
            if (m_OptionType == 2)
            {
                textBlock_TargetCrc.Text = "CRC: 0x" + mainWindow.GetTgtCrcValue().ToString("X4");

                nRet = mainWindow.GetOperationStatus();
            }
            else
            {
                nRet = mainWindow.GetDownloadStatus();

                // The counters exist only as text box contents. Text that does not parse counts
                // from 0.
                int.TryParse(textBox_TotalCnt.Text, out TotalCnt);
                int.TryParse(textBox_PassedCnt.Text, out PassedCnt);
                int.TryParse(textBox_FailedCnt.Text, out FailedCnt);

                TotalCnt += 1;
                if (nRet == 0)
                    PassedCnt += 1;
                else
                    FailedCnt += 1;

                textBox_TotalCnt.Text = TotalCnt.ToString();
                textBox_PassedCnt.Text = PassedCnt.ToString();
                textBox_FailedCnt.Text = FailedCnt.ToString();
            }

            // Status 0 is shown in green and any other value in red.
            if (nRet == 0)
            {
                PassedCnt += 1;
                ellipse_Verify.Fill = new SolidColorBrush(Color.FromArgb(255, 1, 211, 40));  //绿色
            }
            else
            {
                FailedCnt += 1;
                ellipse_Verify.Fill = Brushes.Red;  //红色
            }

            // Stopping here means each button press produces exactly one result.
            m_dTimer.Stop();
        }
        #endregion

        private void textBox_RS_KeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard.IsKeyDown checks the live key state, so Enter applies RS the same way as
            // leaving the box.
            if (Keyboard.IsKeyDown(Key.Return))
                RSLostFocus();
        }

        private void RSLostFocus()
        {
            // Text that does not parse stores RS as 0, which makes both current labels show 0A.
            float val = 0;
            float.TryParse(textBox_RS.Text, out val);
 
            m_csCoolFanParam.RS = val;
            ShowCurrentLimitValue();
            ShowOverCurrentValue();
        }

        private void textBox_RS_LostFocus(object sender, RoutedEventArgs e)
        {
            RSLostFocus();
        }

        private void rb_RatedVoltage12V_Checked(object sender, RoutedEventArgs e)
        {
            // The voltage, current-limit, over-current and PWM-range radio pairs each write 0 for
            // the first button and 1 for the second. UpdateRadioBtn goes the other way, selecting
            // a button from the stored field.
            m_csCoolFanParam.OperationVoltage = 0;
        }

        private void rb_RatedVoltage48V_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.OperationVoltage = 1;
        }

        private void rb_CurLimitDisable_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.EnCurLimit = 0;
        }

        private void rb_CurLimitEnable_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.EnCurLimit = 1;
        }

        private void rb_EnOverCurrent0_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.EnableOverCurrent = 0;
        }

        private void rb_EnOverCurrent1_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.EnableOverCurrent = 1;
        }

        private void rb_PwmLt800_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.PwmFreqRange = 0;
        }

        private void rb_PwmGt800_Checked(object sender, RoutedEventArgs e)
        {
            m_csCoolFanParam.PwmFreqRange = 1;
        }
    }
}
