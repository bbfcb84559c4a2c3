/*
 * Code-behind for a WPF user control that edits a CSFridge parameter object through data binding.
 * The owner assigns the object through m_csMotorStartExParam before the first load, and the Loaded
 * handler then makes it the DataContext. InitMotorStartExParam fills the object with fixed start
 * values.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenvaZo
{
    /// <summary>
    /// UCFridge_MotorStartEx.xaml 的交互逻辑
    /// </summary>
    public partial class UCFridge_MotorStartEx : UserControl
    {
        CSFridge m_csFridge;
        /// <summary>
        /// Starts true and is cleared on the first Loaded event, so DataContext is assigned only
        /// once. Loaded can fire again when the control re-enters the visual tree, and an object
        /// assigned after the first load is not bound.
        /// </summary>
        bool    m_bIsUpdated = true;

        public CSFridge m_csMotorStartExParam
        {
            get { return m_csFridge; }
            set { m_csFridge = value; }

        }

        public UCFridge_MotorStartEx()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_bIsUpdated)
            {
                this.DataContext = m_csMotorStartExParam;
            }
            m_bIsUpdated = false;
        }

        public void TestCode2TestChangeClassType()
        {
                // Needs m_csMotorStartExParam to be set; if it is null, this access throws
                // NullReferenceException.
                nud_ReturnOilTime.Value =(decimal)m_csMotorStartExParam.ReturnOilTime;
                m_csMotorStartExParam.ReturnOilSpd = 123;
        }

        private void NudValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            if(m_csMotorStartExParam == null)
            {
                return;
            }
        }

        public void InitMotorStartExParam()
        {
            m_csMotorStartExParam.CurLoop2SpdLoopSpd = 450;
            m_csMotorStartExParam.StartMinSpdVal     = 1800;
            m_csMotorStartExParam.ReturnOilSpd       = 2400;
            m_csMotorStartExParam.ReturnOilTime      = 20;
            m_csMotorStartExParam.SpdLoopStartKp     = 1.5;
            // Evaluates to 0.01. Like every assignment in this method, it needs a non-null
            // parameter object.
            m_csMotorStartExParam.SpdLoopStartKi     = 1.0 / 100.0;
            m_csMotorStartExParam.SOutMaxStart       = 1.1;
            m_csMotorStartExParam.SOutMinStart       = 0.0;
            m_csMotorStartExParam.StartSpdRampInc    = 150;
	    }
    }
}
