using System;
using System.Collections.Generic;
using System.Windows;

namespace RenvaZo
{
    #region Formula_58 Class
    /// <summary>
    /// 风扇参数换算公式：把界面上的参数换算为写入芯片参数区的数值
    /// </summary>
    public class Formula_58
    {
        private const int PWM_Q = 32767;                // PWM 频率Q值，与 UCCoolFan_58 相同
        private const int SLOPE_Q = 1024;               // 斜率Q值
        private const double F_CLK = 24000000;          // 芯片时钟 24MHz，驱动 PWM 定时器
        private const double SPEED_CLK = 187500;        // 测量霍尔周期的定时器时钟 187.5kHz

        #region Motor parameter
        /// <summary>
        /// 死区时间：单位 300ns 换算为时钟周期数。For example, 2 gives 0.6us x 24MHz = 14.4, rounded
        /// to 14.
        /// </summary>
        public byte CalcDeadTime(byte deadTime)
        {
            return (byte)Math.Round(deadTime * 0.3e-6 * F_CLK, 0);
        }

        /// <summary>
        /// 将 -90~90 度的角度换算为 -127~127 的数值
        /// </summary>
        public int CalcLeadAngle(int angle)
        {
            return (int)Math.Round(angle / 90.0 * 127, 0);
        }

        public byte CalcBlockAngle(int angle)
        {
            return (byte)CalcLeadAngle(angle);
        }

        public byte CalcFallAngle(int angle)
        {
            return (byte)CalcLeadAngle(angle);
        }

        public byte CalcRiseAngle(int angle)
        {
            return (byte)CalcLeadAngle(angle);
        }

        /// <summary>
        /// PWM 周期（F_CLK 计数），最大 65535。A frequency of 0 gives 0.
        /// </summary>
        public UInt16 CalcPwmFreq(ushort freq)
        {
            if (freq == 0) return 0;

            double period = Math.Round(F_CLK / freq, 0);
            return (UInt16)Math.Min(period, UInt16.MaxValue);
        }

        /// <summary>
        /// 该周期实际得到的 PWM 频率。For example, 7000 Hz gives period 3429 and 6999.125 Hz.
        /// </summary>
        public float CalcPwmFreq_F(ushort freq)
        {
            UInt16 period = CalcPwmFreq(freq);
            if (period == 0) return 0;

            return (float)(F_CLK / period);
        }

        /// <summary>用于将输入值转换输出为以 n bit 定标的整数值: round(v x (2^n - 1))</summary>
        public UInt16 Qn_w(float v, int n)
        {
            return (UInt16)Math.Round(v * ((1 << n) - 1.0), 0);
        }

        public UInt16 Q15_w(float v)
        {
            return Qn_w(v, 15);
        }

        /// <summary>
        /// 提前角斜率：Q15 占空比的变化量除以换算后的角度变化量。Equal scaled angles give 0.
        /// </summary>
        public int CalcLeadAngleSlopeD(float dutyMax, float dutyMin, int angleMax, int angleMin)
        {
            int dAngle = CalcLeadAngle(angleMax) - CalcLeadAngle(angleMin);
            if (dAngle == 0) return 0;

            return (int)Math.Round((double)(Q15_w(dutyMax) - Q15_w(dutyMin)) / dAngle, 0);
        }
        #endregion

        #region Speed
        /// <summary>
        /// SPEED_K / (霍尔周期计数) 即为以 SpeedBase 为 Q15 定标的转速，与 SetDisplayVal 互逆。
        /// A pole pair or speed base of 0 gives 0.
        /// </summary>
        public UInt32 CalcSPEED_K(byte polePair, UInt16 speedBase)
        {
            if (polePair == 0 || speedBase == 0) return 0;

            return (UInt32)Math.Round(60 * SPEED_CLK * PWM_Q / (polePair * (double)speedBase), 0);
        }

        /// <summary>
        /// 最低转速对应的霍尔周期计数，最大 65535
        /// </summary>
        public UInt16 CalcMinSpeedRPM(ushort minRpm, byte polePair, UInt16 speedBase)
        {
            if (speedBase == 0) return 0;

            double speedQ = Math.Round((double)minRpm * PWM_Q / speedBase, 0);
            if (speedQ == 0) return 0;

            double count = Math.Round(CalcSPEED_K(polePair, speedBase) / speedQ, 0);
            return (UInt16)Math.Min(count, UInt16.MaxValue);
        }
        #endregion

        #region Speed Curve
        // The points have X = input % and Y = output % (open loop) or target rpm (closed loop).

        public int GetSpeedCurveBeginVal(int i, IList<Point> points)
        {
            return (int)Math.Round(points[i].X / 100 * PWM_Q, 0);
        }

        public int GetSpeedCurveOffsetVal(bool bOpenLoop, int i, IList<Point> points, UInt16 speedBase)
        {
            if (bOpenLoop)
                return (int)Math.Round(points[i].Y / 100 * PWM_Q, 0);

            if (speedBase == 0) return 0;
            return (int)Math.Round(points[i].Y / speedBase * PWM_Q, 0);
        }

        /// <summary>
        /// 第 i 段的斜率（SLOPE_Q 定标）。The last point, and a segment whose two begins are equal,
        /// give 0.
        /// </summary>
        public int GetSpeedCurveSlopeQVal(bool bOpenLoop, int i, IList<Point> points, UInt16 speedBase)
        {
            if (i >= points.Count - 1) return 0;

            int dBegin = GetSpeedCurveBeginVal(i + 1, points) - GetSpeedCurveBeginVal(i, points);
            if (dBegin == 0) return 0;

            int dOffset = GetSpeedCurveOffsetVal(bOpenLoop, i + 1, points, speedBase) - GetSpeedCurveOffsetVal(bOpenLoop, i, points, speedBase);
            return (int)Math.Round((double)dOffset * SLOPE_Q / dBegin, 0);
        }
        #endregion

        #region Calc
        /// <summary>
        /// 固件用以把 Q15 占空比换算为 PWM 计数的周期。A frequency of 0 gives 0.
        /// </summary>
        public UInt32 CalcPWMDDR_K(float fPwmFreq)
        {
            if (fPwmFreq == 0) return 0;

            return (UInt32)Math.Round(F_CLK / fPwmFreq, 0);
        }
        #endregion
    }
    #endregion
}
