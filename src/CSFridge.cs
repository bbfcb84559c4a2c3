/*
 * Holds the fridge motor's start-up parameters as properties that a WPF view can bind to.
 * MainWindow creates one and hands it to the fridge start panel before calling
 * InitMotorStartExParam, because the panel binds to it on its first Loaded. Each property has a
 * private backing field and a setter that stores the value and then raises PropertyChanged with
 * the property's name. Until something assigns them, the five ushort values and the four double
 * values are 0.
 */
using System.ComponentModel;

namespace RenvaZo
{
    #region CSFridge Class
    /// <summary>
    /// 冰箱电机启动参数
    /// </summary>
    public class CSFridge : INotifyPropertyChanged
    {
        /// <summary>
        /// The ushort fields hold 0 to 65535; the double fields hold the speed-loop gains and
        /// output limits.
        /// </summary>
        ushort m_CurLoop2SpdLoopSpd;     //电流环切速度环转速
        ushort m_StartMinSpdVal;         //启动最小转速
        ushort m_ReturnOilSpd;           //回油转速
        ushort m_ReturnOilTime;          //回油时间
        ushort m_StartSpdRampInc;        //启动转速爬坡增量
        double m_SpdLoopStartKp;         //启动速度环 Kp
        double m_SpdLoopStartKi;         //启动速度环 Ki
        double m_SOutMaxStart;           //启动速度环输出上限
        double m_SOutMinStart;           //启动速度环输出下限

        #region 启动参数
        public ushort CurLoop2SpdLoopSpd
        {
            get { return m_CurLoop2SpdLoopSpd; }
            // The event is raised on every assignment, even when the new value equals the old one,
            // so bound targets refresh each time.
            set
            {
                m_CurLoop2SpdLoopSpd = value;
                // Bindings match on this string, so it must spell the property name exactly. A
                // mismatch would stop the view refreshing without raising any error.
                OnPropertyChanged("CurLoop2SpdLoopSpd");
            }
        }

        public ushort StartMinSpdVal
        {
            get { return m_StartMinSpdVal; }
            set
            {
                m_StartMinSpdVal = value;
                OnPropertyChanged("StartMinSpdVal");
            }
        }

        public ushort ReturnOilSpd
        {
            get { return m_ReturnOilSpd; }
            set
            {
                m_ReturnOilSpd = value;
                OnPropertyChanged("ReturnOilSpd");
            }
        }

        public ushort ReturnOilTime
        {
            get { return m_ReturnOilTime; }
            set
            {
                m_ReturnOilTime = value;
                OnPropertyChanged("ReturnOilTime");
            }
        }

        public ushort StartSpdRampInc
        {
            get { return m_StartSpdRampInc; }
            set
            {
                m_StartSpdRampInc = value;
                OnPropertyChanged("StartSpdRampInc");
            }
        }

        public double SpdLoopStartKp
        {
            get { return m_SpdLoopStartKp; }
            set
            {
                m_SpdLoopStartKp = value;
                OnPropertyChanged("SpdLoopStartKp");
            }
        }

        public double SpdLoopStartKi
        {
            get { return m_SpdLoopStartKi; }
            set
            {
                m_SpdLoopStartKi = value;
                OnPropertyChanged("SpdLoopStartKi");
            }
        }

        public double SOutMaxStart
        {
            get { return m_SOutMaxStart; }
            set
            {
                m_SOutMaxStart = value;
                OnPropertyChanged("SOutMaxStart");
            }
        }

        public double SOutMinStart
        {
            get { return m_SOutMinStart; }
            set
            {
                m_SOutMinStart = value;
                OnPropertyChanged("SOutMinStart");
            }
        }
        #endregion

        /// <summary>
        /// The null-conditional call skips the raise when nothing has subscribed, for example
        /// before any binding has attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// WPF bindings subscribe to this event to learn which property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
    #endregion
}
