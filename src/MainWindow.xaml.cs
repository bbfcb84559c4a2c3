using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace RenvaZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        // 编程器及其后台任务
        private Programmer m_Programmer = new Programmer();
        private BackgroundWorker m_bwProgrammer = new BackgroundWorker();
        // The programmer's device: its work state tells the panel's timer when the task has ended.
        private CDevListItemData m_DevItem = new CDevListItemData();

        private string m_strSrcBinFile = "";
        private UInt16 m_TgtCrcValue = 0;
        private int m_DownloadStatus = 0;
        private int m_OperationStatus = 0;

        public MainWindow()
        {
            InitializeComponent();

            m_bwProgrammer.DoWork += m_bwProgrammer_DoWork;

            // The fridge panel binds to its parameter object on its first Loaded, so the object and
            // its defaults must be in place before then.
            uc_FridgeMotorStartEx.m_csMotorStartExParam = new CSFridge();
            uc_FridgeMotorStartEx.InitMotorStartExParam();
        }

        #region Programmer interface
        public void UpdateWriteSrcBinFile(string file)
        {
            m_strSrcBinFile = file;
        }

        public void SetTgtCrcValue(UInt16 crc)
        {
            m_TgtCrcValue = crc;
        }

        public UInt16 GetTgtCrcValue()
        {
            return m_TgtCrcValue;
        }

        /// <summary>
        /// 写文件：后台读取文件并通过编程器写入芯片
        /// </summary>
        public void Download()
        {
            m_DevItem.DevWorkState = CDevListItemData.WORKER_STATE.WS_DOINGTASK;
            m_bwProgrammer.RunWorkerAsync(null);
        }

        /// <summary>
        /// 0 on success; non-zero when the file can't be read or the programmer refuses it.
        /// </summary>
        public int GetDownloadStatus()
        {
            return m_DownloadStatus;
        }

        /// <summary>
        /// 校验：后台读取芯片的 CRC，并与源文件的 CRC 比较
        /// </summary>
        public void Verify(UInt16 srcCrc)
        {
            m_DevItem.DevWorkState = CDevListItemData.WORKER_STATE.WS_DOINGTASK;
            m_bwProgrammer.RunWorkerAsync(srcCrc);
        }

        /// <summary>
        /// 0 when the chip's CRC equals the source CRC, else non-zero.
        /// </summary>
        public int GetOperationStatus()
        {
            return m_OperationStatus;
        }

        public bool IsBwBusy()
        {
            return m_DevItem.DevWorkState == CDevListItemData.WORKER_STATE.WS_DOINGTASK;
        }
        #endregion

        #region Background work
        // The argument is null for a download and the source CRC for a verify.
        private void m_bwProgrammer_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (e.Argument == null)
                {
                    byte[] image;
                    try
                    {
                        image = File.ReadAllBytes(m_strSrcBinFile);
                    }
                    catch (Exception e1)
                    {
                        LOG.Write(e1.ToString());
                        m_DownloadStatus = -1;
                        return;
                    }
                    m_DownloadStatus = m_Programmer.Write(image);
                }
                else
                {
                    m_TgtCrcValue = m_Programmer.ReadCrc();
                    m_OperationStatus = (m_TgtCrcValue == (UInt16)e.Argument) ? 0 : 1;
                }
            }
            finally
            {
                m_DevItem.DevWorkState = CDevListItemData.WORKER_STATE.WS_ENDEDTASK;
            }
        }
        #endregion
    }
}
