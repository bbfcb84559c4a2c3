/*
 * Holds one full set of fan motor controller settings in memory, as private fields behind public
 * properties, grouped by function from basic setup through PID, start-up, current and voltage
 * limits, speed detection and Hall lead-angle tuning. Most setters store the value and then call
 * OnPropertyChanged with their own name, which raises PropertyChanged so listeners such as data
 * bindings can re-read it. The Input and Output setters store without raising the event. No setter
 * checks ranges, converts units or reads another property, so values can be assigned in any order
 * and are kept exactly as given.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;

namespace RenvaZo
{
    #region CSCoolFan Class
    /// <summary>
    /// 風扇應用
    /// </summary>
    public class CSCoolFan_58 : INotifyPropertyChanged
    {
        /// <summary>
        /// The ranges in the field comments are not enforced anywhere in this class. A byte flag
        /// documented as 0 or 1 will equally hold 2 or 255 if a caller assigns it.
        /// </summary>
        byte m_TailWindDetect;          //尾風檢測禁能/使能． 0：禁能 1：使能
        /// <summary>
        /// Declared as ushort, so it can hold up to 65535 even though its documented range stops at
        /// 50.
        /// </summary>
        ushort m_TailWindTime;          //尾風檢測時間      ． 0～50S
        ushort m_THWindSpeed;           //正轉與反轉切換風速： 100～10000RPM
        ushort m_HeadWindSpeed;         //頭風最大檢測風速    ： 100～9999RPM

        byte m_OperationVoltage;        //工作電壓         ： 0:5V  1:12V
        byte m_DeadTime;                //死區時間         ： FF ~  93
        ushort m_PwmFreq;               //PWM 頻率         ：整數 1～20000，8K ~ 20007  
        byte m_HallMode;                //霍爾模式選擇     ： 0:磁雙極 1:磁單極
        /// <summary>
        /// Unlike the other fields, this one is public. Code that writes it directly changes the
        /// value without going through the HallHysMode setter, and therefore without raising
        /// PropertyChanged.
        /// </summary>
        public byte m_HallHysMode;       //霍爾閥值選擇     ： 0:大閥值 1:小閥值
        byte m_HallFilterMode;          //霍爾濾波時間     ： 0～9
        byte m_MotorCtrlMode;           //電機控制模式     ： 0:全橋模式 1:半橋模式
        byte m_DirectRotation;          //反轉方向         ： 0:正轉 1:反轉
        byte m_DecayMode;               //衰減模式         ： 0:快衰減 1:慢衰減
        byte m_PwmFreqRange;            //PWM 頻率範圍     ： 0:10K ~ 70K  1:70K ~ 140K
        byte m_SignalOut;               //功能輸出模式     ： 0:時鐘輸出 1:速度輸出
        byte m_FGMult;                  //速度輸出倍頻數   ： 0:1X 1:2X
        byte m_FGDivision;              //速度輸出分頻數   ： 0:1 1:2 2:4
        byte m_Timer1Psc;               //TIMER  預分頻     ： 0～255
        ushort m_SpeedBase;              //速度比例基準：0～65535
        byte m_ControlMode;              //控制模式選擇     ： 0：速度 1：PWM占空比
        byte m_PolePair;                 //電機極對數      ：1~255

        /// <summary>
        /// The PID gains and output bounds are floats. Nothing here keeps UKMin below UKMax or
        /// keeps the gains within 0 to 999.
        /// </summary>
        float m_KP;                      //比例系數 Kp1    ：0~999
        float m_KI;                      //比例系數 Ki1    ：0~999
        float m_UKMax;                   //比例系數 UK最大值：0~999  
        float m_UKMin;                   //比例系數 UK最小值：0~999  

        /// <summary>
        /// A byte, so zero can be stored even though the documented range starts at 1.
        /// </summary>
        byte m_TimeStartPwmRamp;        //啟動阻尼時間     ：1～255*10ms  
        byte m_TimeRunPwmRamp;          //每 BLOCK 階調速度：0, 2~255
        float m_IncDeltaSpd;             //加速率           ：0.01~9.99
        float m_DecDeltaSpd;             //減速率           ：0.01~9.99
        float m_OnPwmDuty;
        float m_OffPwmDuty;

        float m_MaxDutyCycle;           //越大轉速越高　   ：0~1200              
        float m_FullDutyCycle;          //全高電平          ：0~1200             
        float m_StartMotorDutyCycle;    //啟動PWM佔空比    ：0~1200              
        ushort m_TimeStartToRun;        //啟動換相時間     ：0~65535             
        byte m_StartDutyCnt;            //加速脈衝計數     ：0~255
        float m_StartDutyLimit;         //加速調整度       ：0.01~9.99           
        ushort m_TimeLockDetect;        //鎖定檢測時間     ：1~65535             
        ushort m_TimeRestartMotor;      //鎖定啟動時間     ：0~65535             

        byte m_EnCurLimit;               //限流使能         ： 0：禁能    1：使能
        byte m_CurrentLimitValue;        //滿占空比電流限值 ： 0~79A(步進1A)
        byte m_EnableOverCurrent;        //逐波限流使能     ：  0：禁能  1：使能
        byte m_OverCurrentValue;          //單向逐波限流值   ： 0~79A(步進1A)
        ushort m_TimeOverCurrentRec;     //逐波限流恢復時間 ：0～65535
        float m_RS;                      //RS檢流電阻      : 0~9.99(精度0.01)

        byte m_VoltageProtect;           //電壓檢測使能   ：  0：禁能  1：使能                                                      
        float m_RV;                      //上拉電阻值     ：0~99(標準電阻值除以10)
        float m_OverProtectVoltage;      //過壓保護點     ：0~99.9(精度0.1)
        float m_OverRecoverVoltage;      //過壓恢復點     ：0~99.9(精度0.1)
        float m_UnderProtectVoltage;     //欠壓保護點     ：0~99.9(精度0.1)                                                 
        float m_UnderRecoverVoltage;     //欠壓恢復點     ：0~99.9(精度0.1)

        ushort m_MinSpeedRPM;            //最低轉速       ：0~4095(精度1)
        ushort m_RunStableCnt;           //到速檢測時間   :  0～65535
        ushort m_SpeedStableRPM;         //到速檢測轉速   :  0～65535

        byte m_HallEdge;                 //霍爾邊沿選擇    :  0：單邊沿 1：雙邊沿
        /// <summary>
        /// The angle fields are int, so negative values, or values above 60 or 90 degrees, can be
        /// stored. No clamping happens on assignment.
        /// </summary>
        int m_BlockAngle1;           //霍爾阻塞角選擇：0°~60°
        int m_FallAngle1;            //一級霍爾下降沿補償角  ：0°~60°
        int m_RiseAngle1;            //一級霍爾上升沿補償角 ：0°~60°
        int m_LeadAngleMin;          //超前角選最小角：0°~90°
        int m_LeadAngleMax;          //超前角選最大角：0°~90°
        float m_LeadAngleDutyMin;        //最小PWM占空比：0~99.9(精度0.1﹪)
        float m_LeadAngleDutyMax;        //最大PWM占空比：0~99.9(精度0.1﹪)
        ushort m_LeadAngleCycleCnt;      //超前角自調整週期：0~4095(精度1)

        /// <summary>
        /// Backing fields for Input1 to Input11, read and written only through plain properties
        /// that raise no change notification.
        /// </summary>
        byte m_Input1;
        byte m_Input2;
        byte m_Input3;
        byte m_Input4;
        byte m_Input5;
        byte m_Input6;
        byte m_Input7;
        byte m_Input8;
        byte m_Input9;
        byte m_Input10;
        byte m_Input11;

        /// <summary>
        /// Backing fields for Output1 to Output11. They are ushort, so each can hold values up to
        /// 65535, unlike the byte inputs.
        /// </summary>
        ushort m_Output1;
        ushort m_Output2;
        ushort m_Output3;
        ushort m_Output4;
        ushort m_Output5;
        ushort m_Output6;
        ushort m_Output7;
        ushort m_Output8;
        ushort m_Output9;
        ushort m_Output10;
        ushort m_Output11;

        //参数有效性设置  byte        1
        byte m_ParamValidEn;

        //目标速度        word     	2
        ushort m_TgtSpeed;

        #region 1.基本參數設定
        /// <summary>
        /// Each notifying property follows this shape: the field is assigned first and the event is
        /// raised second. A handler that reads TailWindDetect during the event therefore already
        /// sees the new value; swapping the two lines would hand listeners the old one.
        /// </summary>
        public byte TailWindDetect
        {
            get { return m_TailWindDetect; }
            set
            {
                m_TailWindDetect = value;
                // The name passed here must match the property name exactly, because listeners use
                // it to decide which property to re-read; a misspelled string leaves a bound view
                // showing a stale value. The event is raised on every assignment, even one that
                // writes the value already held.
                OnPropertyChanged("TailWindDetect");
            }
        }

        public ushort TailWindTime
        {
            get { return m_TailWindTime; }
            set
            {
                m_TailWindTime = value;
                OnPropertyChanged("TailWindTime");
            }
        }

        public ushort THWindSpeed
        {
            get { return m_THWindSpeed; }
            set
            {
                m_THWindSpeed = value;
                OnPropertyChanged("THWindSpeed");
            }
        }

        public ushort HeadWindSpeed
        {
            get { return m_HeadWindSpeed; }
            set
            {
                m_HeadWindSpeed = value;
                OnPropertyChanged("HeadWindSpeed");
            }
        }

        public byte OperationVoltage
        {
            get { return m_OperationVoltage; }
            set
            {
                m_OperationVoltage = value;
                OnPropertyChanged("OperationVoltage");
            }
        }

        public byte DeadTime
        {
            get { return m_DeadTime; }
            set
            {
                m_DeadTime = value;
                OnPropertyChanged("DeadTime");
            }
        }

        /// <summary>
        /// A caller converting a wider integer must cast to ushort, and in an unchecked context
        /// that cast wraps. For example, 70000 becomes 70000 minus 65536, which is 4464, and that
        /// wrapped value is what gets stored.
        /// </summary>
        public ushort PwmFreq
        {
            get { return m_PwmFreq; }
            set
            {
                m_PwmFreq = value;
                OnPropertyChanged("PwmFreq");
            }
        }

        public byte HallMode
        {
            get { return m_HallMode; }
            set
            {
                m_HallMode = value;
                OnPropertyChanged("HallMode");
            }
        }

        public byte HallHysMode
        {
            get { return m_HallHysMode; }
            set
            {
                m_HallHysMode = value;
                OnPropertyChanged("HallHysMode");
            }
        }

        public byte HallFilterMode
        {
            get { return m_HallFilterMode; }
            set
            {
                m_HallFilterMode = value;
                OnPropertyChanged("HallFilterMode");
            }
        }

        public byte MotorCtrlMode
        {
            get { return m_MotorCtrlMode; }
            set
            {
                m_MotorCtrlMode = value;
                OnPropertyChanged("MotorCtrlMode");
            }
        }

        public byte DirectRotation
        {
            get { return m_DirectRotation; }
            set
            {
                m_DirectRotation = value;
                OnPropertyChanged("DirectRotation");
            }
        }

        public byte DecayMode
        {
            get { return m_DecayMode; }
            set
            {
                m_DecayMode = value;
                OnPropertyChanged("DecayMode");
            }
        }

        public byte PwmFreqRange
        {
            get { return m_PwmFreqRange; }
            set
            {
                m_PwmFreqRange = value;
                OnPropertyChanged("PwmFreqRange");
            }
        }

        public byte SignalOut
        {
            get { return m_SignalOut; }
            set
            {
                m_SignalOut = value;
                OnPropertyChanged("SignalOut");
            }
        }

        public byte FGMult
        {
            get { return m_FGMult; }
            set
            {
                m_FGMult = value;
                OnPropertyChanged("FGMult");
            }
        }

        public byte FGDivision
        {
            get { return m_FGDivision; }
            set
            {
                m_FGDivision = value;
                OnPropertyChanged("FGDivision");
            }
        }

        /// <summary>
        /// Its documented 0 to 255 range matches the byte type exactly, so every value the type can
        /// hold is a documented one.
        /// </summary>
        public byte Timer1Psc
        {
            get { return m_Timer1Psc; }
            set
            {
                m_Timer1Psc = value;
                OnPropertyChanged("Timer1Psc");
            }
        }

        public byte ControlMode
        {
            get { return m_ControlMode; }
            set
            {
                m_ControlMode = value;
                OnPropertyChanged("ControlMode");
            }
        }

        /// <summary>
        /// As with Timer1Psc, the documented 0 to 65535 range is exactly the full ushort range.
        /// </summary>
        public ushort SpeedBase
        {
            get { return m_SpeedBase; }
            set
            {
                m_SpeedBase = value;
                OnPropertyChanged("SpeedBase");
            }
        }

        /// <summary>
        /// Receives a byte, so any narrowing happens at the caller: an unchecked (byte)300 arrives
        /// as 300 minus 256, which is 44. Zero is also accepted, even though the documented minimum
        /// is 1.
        /// </summary>
        public byte PolePair
        {
            get { return m_PolePair; }
            set
            {
                m_PolePair = value;
                OnPropertyChanged("PolePair");
            }
        }

        #endregion



        #region 2.PID 参数设置

        /// <summary>
        /// Because the value is a float, a number typed as 0.1 is held as the nearest binary
        /// fraction. Later equality checks against decimal literals may not match exactly.
        /// </summary>
        public float KP
        {
            get { return m_KP; }
            set
            {
                m_KP = value;
                OnPropertyChanged("KP");
            }
        }

        public float KI
        {
            get { return m_KI; }
            set
            {
                m_KI = value;
                OnPropertyChanged("KI");
            }
        }

        public float UKMax
        {
            get { return m_UKMax; }
            set
            {
                m_UKMax = value;
                OnPropertyChanged("UKMax");
            }
        }
        /// <summary>
        /// UKMin and UKMax are set independently. Assigning a UKMin above UKMax is stored without
        /// complaint and raises only UKMin's own notification.
        /// </summary>
        public float UKMin
        {
            get { return m_UKMin; }
            set
            {
                m_UKMin = value;
                OnPropertyChanged("UKMin");
            }
        }

        #endregion



        #region 3.启动参数设置

        public byte TimeStartPwmRamp
        {
            get { return m_TimeStartPwmRamp; }
            set
            {
                m_TimeStartPwmRamp = value;
                OnPropertyChanged("TimeStartPwmRamp");
            }
        }

        public byte TimeRunPwmRamp
        {
            get { return m_TimeRunPwmRamp; }
            set
            {
                m_TimeRunPwmRamp = value;
                OnPropertyChanged("TimeRunPwmRamp");
            }
        }

        public float IncDeltaSpd
        {
            get { return m_IncDeltaSpd; }
            set
            {
                m_IncDeltaSpd = value;
                OnPropertyChanged("IncDeltaSpd");
            }
        }

        public float DecDeltaSpd
        {
            get { return m_DecDeltaSpd; }
            set
            {
                m_DecDeltaSpd = value;
                OnPropertyChanged("DecDeltaSpd");
            }
        }

        public float OnPwmDuty
        {
            get { return m_OnPwmDuty; }
            set
            {
                m_OnPwmDuty = value;
                OnPropertyChanged("OnPwmDuty");
            }
        }

        public float OffPwmDuty
        {
            get { return m_OffPwmDuty; }
            set
            {
                m_OffPwmDuty = value;
                OnPropertyChanged("OffPwmDuty");
            }
        }

        public float MaxDutyCycle
        {
            get { return m_MaxDutyCycle; }
            set
            {
                m_MaxDutyCycle = value;
                OnPropertyChanged("MaxDutyCycle");
            }
        }

        public float FullDutyCycle
        {
            get { return m_FullDutyCycle; }
            set
            {
                m_FullDutyCycle = value;
                OnPropertyChanged("FullDutyCycle");
            }
        }

        public float StartMotorDutyCycle
        {
            get { return m_StartMotorDutyCycle; }
            set
            {
                m_StartMotorDutyCycle = value;
                OnPropertyChanged("StartMotorDutyCycle");
            }
        }

        public ushort TimeStartToRun
        {
            get { return m_TimeStartToRun; }
            set
            {
                m_TimeStartToRun = value;
                OnPropertyChanged("TimeStartToRun");
            }
        }

        public byte StartDutyCnt
        {
            get { return m_StartDutyCnt; }
            set
            {
                m_StartDutyCnt = value;
                OnPropertyChanged("StartDutyCnt");
            }
        }

        /// <summary>
        /// Written in one-line form, but it behaves like the other setters: store first, then
        /// notify under the name StartDutyLimit.
        /// </summary>
        public float StartDutyLimit
        {
            get { return m_StartDutyLimit; }
            set { m_StartDutyLimit = value; OnPropertyChanged("StartDutyLimit"); }
        }

        public ushort TimeLockDetect
        {
            get { return m_TimeLockDetect; }
            set
            {
                m_TimeLockDetect = value;
                OnPropertyChanged("TimeLockDetect");
            }
        }

        public ushort TimeRestartMotor
        {
            get { return m_TimeRestartMotor; }
            set
            {
                m_TimeRestartMotor = value;
                OnPropertyChanged("TimeRestartMotor");
            }
        }
        #endregion



        #region 4.限流参数设置

        public byte EnCurLimit
        {
            get { return m_EnCurLimit; }
            set
            {
                m_EnCurLimit = value;
                OnPropertyChanged("EnCurLimit");
            }
        }

        /// <summary>
        /// The current values are whole-amp bytes, so a fractional current such as 12.5 A cannot be
        /// represented. The caller has to reduce it to an integer before assignment.
        /// </summary>
        public byte CurrentLimitValue
        {
            get { return m_CurrentLimitValue; }
            set
            {
                m_CurrentLimitValue = value;
                OnPropertyChanged("CurrentLimitValue");
            }
        }

        public byte EnableOverCurrent
        {
            get { return m_EnableOverCurrent; }
            set
            {
                m_EnableOverCurrent = value;
                OnPropertyChanged("EnableOverCurrent");
            }
        }

        public byte OverCurrentValue
        {
            get { return m_OverCurrentValue; }
            set
            {
                m_OverCurrentValue = value;
                OnPropertyChanged("OverCurrentValue");
            }
        }

        public ushort TimeOverCurrentRec
        {
            get { return m_TimeOverCurrentRec; }
            set
            {
                m_TimeOverCurrentRec = value;
                OnPropertyChanged("TimeOverCurrentRec");
            }
        }

        /// <summary>
        /// A documented step of 0.01 cannot be held exactly in a float; 0.01 is stored as roughly
        /// 0.0099999998. Any later scaling to integer steps works on that approximation.
        /// </summary>
        public float RS
        {
            get { return m_RS; }
            set
            {
                m_RS = value;
                OnPropertyChanged("RS");
            }
        }

        #endregion



        #region 6.电压保护设定

        public byte VoltageProtect
        {
            get { return m_VoltageProtect; }
            set
            {
                m_VoltageProtect = value;
                OnPropertyChanged("VoltageProtect");
            }
        }

        public float RV
        {
            get { return m_RV; }
            set
            {
                m_RV = value;
                OnPropertyChanged("RV");
            }
        }

        /// <summary>
        /// Each protect and recover threshold is set on its own. Nothing here requires the recover
        /// point to lie below the over-voltage point or above the under-voltage point, so the four
        /// values may be assigned in any order and intermediate states are never rejected.
        /// </summary>
        public float OverProtectVoltage
        {
            get { return m_OverProtectVoltage; }
            set
            {
                m_OverProtectVoltage = value;
                OnPropertyChanged("OverProtectVoltage");
            }
        }

        public float OverRecoverVoltage
        {
            get { return m_OverRecoverVoltage; }
            set
            {
                m_OverRecoverVoltage = value;
                OnPropertyChanged("OverRecoverVoltage");
            }
        }

        public float UnderProtectVoltage
        {
            get { return m_UnderProtectVoltage; }
            set
            {
                m_UnderProtectVoltage = value;
                OnPropertyChanged("UnderProtectVoltage");
            }
        }

        public float UnderRecoverVoltage
        {
            get { return m_UnderRecoverVoltage; }
            set
            {
                m_UnderRecoverVoltage = value;
                OnPropertyChanged("UnderRecoverVoltage");
            }
        }


        #endregion


        #region 7.轉速偵測較準功能

        /// <summary>
        /// A ushort holds up to 65535, beyond the documented 4095 ceiling, and the setter stores
        /// any such value unchanged.
        /// </summary>
        public ushort MinSpeedRPM
        {
            get { return m_MinSpeedRPM; }
            set
            {
                m_MinSpeedRPM = value;
                OnPropertyChanged("MinSpeedRPM");
            }
        }

        public ushort RunStableCnt
        {
            get { return m_RunStableCnt; }
            set
            {
                m_RunStableCnt = value;
                OnPropertyChanged("RunStableCnt");
            }
        }

        public ushort SpeedStableRPM
        {
            get { return m_SpeedStableRPM; }
            set
            {
                m_SpeedStableRPM = value;
                OnPropertyChanged("SpeedStableRPM");
            }
        }
        #endregion

        #region 8.霍尔传感器超前角调节功能

        public byte HallEdge
        {
            get { return m_HallEdge; }
            set
            {
                m_HallEdge = value;
                OnPropertyChanged("HallEdge");
            }
        }

        public int BlockAngle1
        {
            get { return m_BlockAngle1; }
            set
            {
                m_BlockAngle1 = value;
                OnPropertyChanged("BlockAngle1");
            }
        }

        public int FallAngle1
        {
            get { return m_FallAngle1; }
            set
            {
                m_FallAngle1 = value;
                OnPropertyChanged("FallAngle1");
            }
        }

        public int RiseAngle1
        {
            get { return m_RiseAngle1; }
            set
            {
                m_RiseAngle1 = value;
                OnPropertyChanged("RiseAngle1");
            }
        }

        /// <summary>
        /// LeadAngleMin and LeadAngleMax are independent, so a minimum larger than the maximum is
        /// kept as written.
        /// </summary>
        public int LeadAngleMin
        {
            get { return m_LeadAngleMin; }
            set
            {
                m_LeadAngleMin = value;
                OnPropertyChanged("LeadAngleMin");
            }
        }

        public int LeadAngleMax
        {
            get { return m_LeadAngleMax; }
            set
            {
                m_LeadAngleMax = value;
                OnPropertyChanged("LeadAngleMax");
            }
        }

        /// <summary>
        /// The field comments give these duty bounds a 0 to 99.9 percent scale. This differs from
        /// the 0 to 1200 scale documented for the duty-cycle fields in the start-up group.
        /// </summary>
        public float LeadAngleDutyMin
        {
            get { return m_LeadAngleDutyMin; }
            set
            {
                m_LeadAngleDutyMin = value;
                OnPropertyChanged("LeadAngleDutyMin");
            }
        }

        public float LeadAngleDutyMax
        {
            get { return m_LeadAngleDutyMax; }
            set
            {
                m_LeadAngleDutyMax = value;
                OnPropertyChanged("LeadAngleDutyMax");
            }
        }

        public ushort LeadAngleCycleCnt
        {
            get { return m_LeadAngleCycleCnt; }
            set
            {
                m_LeadAngleCycleCnt = value;
                OnPropertyChanged("LeadAngleCycleCnt");
            }
        }

        #endregion


        #region 定制功能输入
        /// <summary>
        /// The Input and Output properties only store and return their field. No PropertyChanged is
        /// raised, so a listener is not told when these values change.
        /// </summary>
        public byte Input1
        {
            set { m_Input1 = value; }
            get { return m_Input1; }
        }
        public byte Input2
        {
            set { m_Input2 = value; }
            get { return m_Input2; }
        }
        public byte Input3
        {
            set { m_Input3 = value; }
            get { return m_Input3; }
        }
        public byte Input4
        {
            set { m_Input4 = value; }
            get { return m_Input4; }
        }

        public byte Input5
        {
            set { m_Input5 = value; }
            get { return m_Input5; }
        }

        public byte Input6
        {
            set { m_Input6 = value; }
            get { return m_Input6; }
        }
        public byte Input7
        {
            set { m_Input7 = value; }
            get { return m_Input7; }
        }
        public byte Input8
        {
            set { m_Input8 = value; }
            get { return m_Input8; }
        }

        public byte Input9
        {
            set { m_Input9 = value; }
            get { return m_Input9; }
        }

        public byte Input10
        {
            set { m_Input10 = value; }
            get { return m_Input10; }
        }
        public byte Input11
        {
            set { m_Input11 = value; }
            get { return m_Input11; }
        }

        #endregion

        #region 定制功能输出

        /// <summary>
        /// Same store-and-return shape as the inputs, with ushort values and no notification.
        /// </summary>
        public ushort Output1
        {
            set { m_Output1 = value; }
            get { return m_Output1; }
        }
        public ushort Output2
        {
            set { m_Output2 = value; }
            get { return m_Output2; }
        }
        public ushort Output3
        {
            set { m_Output3 = value; }
            get { return m_Output3; }
        }
        public ushort Output4
        {
            set { m_Output4 = value; }
            get { return m_Output4; }
        }

        public ushort Output5
        {
            set { m_Output5 = value; }
            get { return m_Output5; }
        }

        public ushort Output6
        {
            set { m_Output6 = value; }
            get { return m_Output6; }
        }
        public ushort Output7
        {
            set { m_Output7 = value; }
            get { return m_Output7; }
        }
        public ushort Output8
        {
            set { m_Output8 = value; }
            get { return m_Output8; }
        }

        public ushort Output9
        {
            set { m_Output9 = value; }
            get { return m_Output9; }
        }

        public ushort Output10
        {
            set { m_Output10 = value; }
            get { return m_Output10; }
        }
        public ushort Output11
        {
            set { m_Output11 = value; }
            get { return m_Output11; }
        }



        #endregion


        #region 参数有效性使能

        /// <summary>
        /// Notifies under ParamValidEn. The value is a byte and is stored as given, with no
        /// restriction to 0 or 1.
        /// </summary>
        public byte ParamValidEn
        {
            get { return m_ParamValidEn; }
            set { m_ParamValidEn = value; OnPropertyChanged("ParamValidEn"); }
        }


        #endregion


        #region 目标速度设定

        /// <summary>
        /// TgtSpeed is a ushort, so the type alone limits a requested speed to 0 through 65535. It
        /// is not checked against MinSpeedRPM or any other setting here.
        /// </summary>
        public ushort TgtSpeed
        {
            get { return m_TgtSpeed; }
            set { m_TgtSpeed = value; OnPropertyChanged("TgtSpeed"); }
        }


        #endregion

        /// <summary>
        /// Protected, so a subclass can raise notifications for its own properties through the same
        /// path.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first. That way, a subscriber removed on another
            // thread between the null test and the call cannot leave the invocation pointing at
            // null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // Passes this object as the sender, with a new event-args instance carrying the
                // property name. Each handler runs synchronously on the calling thread before the
                // setter returns.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Null until something subscribes, which is why OnPropertyChanged checks before invoking.
        /// With no subscribers, every setter still stores its value and the raise is simply
        /// skipped.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

    }

    #endregion
}
