/*
 * Holds the data for one device list entry: a public serial-number field, a worker state behind a
 * property, and nested enums for memory addresses, memory access areas, memory operations, motor
 * types, motor states, worker states and fault bits. The enums only name integer codes, and no
 * method here converts or checks them.
 */
using System.Xml.Serialization;

namespace RenvaZo
{
    public class CDevListItemData
    {
        /******************************VV*定义在仿真环境的数据*VV****************************/

        /// <summary>
        /// 查询电机状态的内存地址
        /// </summary>
        public enum E_DISPLAY_PARAM
        {
            /// <summary>
            /// Addresses run from high to low. Each _2 member sits one address above its base
            /// member, e.g. addr_IUOFFSET is 764 and addr_IUOFFSET_2 is 765. addr_MOTORFAULTSOURCE,
            /// addr_MOTORSTATE, addr_STARTFLAG and addr_STALLFLAG have a single address.
            /// </summary>
            addr_MOTORFAULTSOURCE     = 767,
            addr_MOTORSTATE           = 766,
            addr_IUOFFSET             = 764,
            addr_IUOFFSET_2           = 765,
            addr_IVOFFSET             = 762,
            addr_IVOFFSET_2           = 763,
            addr_IWOFFSET             = 760,
            addr_IWOFFSET_2           = 761,
            addr_ADCDCBUS             = 758,
            addr_ADCDCBUS_2           = 759,
            addr_OUTLOOPTARGETVALUE   = 756,
            addr_OUTLOOPTARGETVALUE_2 = 757,
            addr_STARTFLAG            = 755,
            addr_STALLFLAG            = 754,
            addr_SPEEDFLT             = 752,
            addr_SPEEDFLT_2           = 753,
            addr_ESVALUE              = 750,
            addr_ESVALUE_2            = 751,
            addr_UDFLT                = 748,
            addr_UDFLT_2              = 749,
            addr_UQFLT                = 746,
            addr_UQFLT_2              = 747,
        };

        public enum E_MEMACC
        {
            /// <summary>
            /// Values are explicit and not in declaration order, so casting an integer to E_MEMACC
            /// matches by value, and 3 names no member.
            /// </summary>
            eMemAcc_AREA_DATA  = 1,
            eMemAcc_AREA_IDATA = 2,
            eMemAcc_AREA_XDATA = 19,
            eMemAcc_AREA_SFR   = 4,
            eMemAcc_AREA_CODE  = 5,
        };

        public enum E_MEMOPT
        {
            /// <summary>
            /// Codes are sparse and set by value, e.g. eMemOpt_OnlyWrite is 133, so no code should
            /// rely on declaration order or a continuous range.
            /// </summary>
            eMemOpt_Unkonwn       = 0,
            eMemOpt_PIN_MON       = 1,
            eMemOpt_TESTER        = 2,
            eMemOpt_BCFG          = 19,
            eMemOpt_CCFG          = 4,
            eMemOpt_BMTP          = 5,
            eMemOpt_CMTP          = 6,
            eMemOpt_OnlyPrePrg    = 39,
            eMemOpt_OnlyChipErase = 40,
            eMemOpt_OnlyWrite     = 133,
            eMemOpt_Addr          = 48,
            eMemOpt_Data          = 49,
            eMemOpt_Reset         = 50,
        };

        public enum E_MOTOR_TYPE
        {
            eType_FOC_CoolFan      = 1,
            eType_FOC_Fridge       = 2,
            eType_FOC_LVCeilingFan = 3,
            eType_FOC_HVCeilingFan = 4,
            eType_Other_CoolFan_58 = 11,
        };

        public enum MOTOR_STATE
        {
            /// <summary>
            /// States run from 0 to 9 without gaps, so any raw state value in that range casts to a
            /// named member.
            /// </summary>
            MS_IDLE    = 0,
            MS_INITIAL = 1,
            MS_ISD     = 2,
            MS_START   = 3,
            MS_RUN     = 4,
            MS_BRAKE   = 5,
            MS_ALIGN   = 6,
            MS_FAULT   = 7,
            MS_SLEEP  = 8,
            MS_IPD     = 9,
        };

        /*工作状态*/
       public enum WORKER_STATE
        {
              /// <summary>
              /// Only WS_IDLE has an explicit value, and the rest follow implicitly, giving
              /// WS_READY 1 through WS_WAITRESETTYPE 5.
              /// </summary>
              WS_IDLE=0,
              WS_READY,
              WS_DOINGTASK,
              WS_ENDEDTASK,
              WS_DOWAIT,
              WS_WAITRESETTYPE
        }

        /// <summary>
        /// Every new instance starts idle until DevWorkState is assigned.
        /// </summary>
        private WORKER_STATE m_WorkerState   = WORKER_STATE.WS_IDLE;



        /// <summary>
        /// 查询故障状态的内存地
        /// </summary>
        public enum FAULT_STATE
        {
            /// <summary>
            /// Each member is a single bit, so several faults combine with bitwise OR, e.g.
            /// FS_DUZHAN | FS_UNDERVOL gives 0x05, and one fault is tested with a mask such as
            /// (value &amp; FS_OVERVOL) != 0. The enum has no Flags attribute, so ToString on a
            /// combination returns the number instead of the names.
            /// </summary>
            FS_DUZHAN      = 0x01,  //堵转
            FS_LOSSPHASE   = 0x02,  //断相
            FS_UNDERVOL    = 0x04,  //母线电压欠压
            FS_OVERVOL     = 0x08,  //母线电压过压
            FS_OVERTMEP    = 0x10,  // 过温保护
            FS_OVERCURRENT = 0x20  ,//过流保护
        };

        /// <summary>
        /// Has no initializer, so it is null until set.
        /// </summary>
        public string m_strDevSN;

        /*主线程与测试线程交换的用地参数*/
        public  WORKER_STATE DevWorkState
        {
            // Reads and writes the field directly with no transition checks, so any WORKER_STATE
            // value is stored as given, including a cast integer outside 0 to 5.
            get { return m_WorkerState; }
            set { m_WorkerState = value; }
        }
    }

}
