/*
 * Pins the Formula_58 conversions with hand-checked numbers, including Math.Round's half-to-even
 * behaviour and the zero guards that return 0 instead of dividing.
 */
using System.Collections.Generic;
using System.Windows;
using Xunit;

namespace RenvaZo.Tests
{
    public class Formula58Tests
    {
        private readonly Formula_58 m_Formula = new Formula_58();

        // The panel's default open-loop curve: input and output 0, 10, ..., 100 %.
        private static List<Point> Curve(double yStep)
        {
            List<Point> points = new List<Point>();
            for (int i = 0; i <= 10; i++) points.Add(new Point(i * 10, i * yStep));
            return points;
        }

        [Fact]
        public void LeadAngleScalesToSignedByteAndAnglesToBytes()
        {
            // -5 / 90 x 127 = -7.06, which rounds to -7. Cast to a byte, that is 256 - 7 = 249 =
            // 0xF9.
            Assert.Equal(-7, m_Formula.CalcLeadAngle(-5));
            Assert.Equal(0xF9, (byte)m_Formula.CalcLeadAngle(-5));
            Assert.Equal(-28, m_Formula.CalcLeadAngle(-20));
            // 45 / 90 x 127 = 63.5, and half-to-even rounding gives 64.
            Assert.Equal(64, m_Formula.CalcBlockAngle(45));
            Assert.Equal(64, m_Formula.CalcFallAngle(45));
            Assert.Equal(64, m_Formula.CalcRiseAngle(45));
            // 2 x 0.3us x 24MHz = 14.4, which rounds down to 14.
            Assert.Equal(14, m_Formula.CalcDeadTime(2));
        }

        [Fact]
        public void QnRoundsToNearestWithHalfToEven()
        {
            Assert.Equal(6553, m_Formula.Q15_w(0.2f));
            Assert.Equal(26214, m_Formula.Q15_w(0.8f));
            // 0.5 x 32767 = 16383.5 lies exactly halfway and goes to the even 16384. By contrast,
            // 0.2 gives 6553.4, which rounds to 6553.
            Assert.Equal(16384, m_Formula.Q15_w(0.5f));
            Assert.Equal(65535, m_Formula.Qn_w(1, 16));
        }

        [Fact]
        public void LeadAngleSlopeIsDutyChangePerScaledAngleAndZeroForEqualAngles()
        {
            // The scaled angles are -28 and -7, so dAngle is -21. The Q15 duty change is 26214 -
            // 6553 = 19661, and 19661 / -21 = -936.2, which rounds to -936.
            Assert.Equal(-936, m_Formula.CalcLeadAngleSlopeD(0.8f, 0.2f, -20, -5));
            Assert.Equal(0, m_Formula.CalcLeadAngleSlopeD(0.8f, 0.2f, 10, 10));
        }

        [Fact]
        public void OpenLoopCurveGivesQ15PercentagesAndUnitSlope()
        {
            List<Point> points = Curve(10);

            // 50 % of 32767 = 16383.5, which rounds to the even 16384.
            Assert.Equal(16384, m_Formula.GetSpeedCurveBeginVal(5, points));
            Assert.Equal(16384, m_Formula.GetSpeedCurveOffsetVal(true, 5, points, 3000));
            for (int i = 0; i < 10; i++)
                Assert.Equal(1024, m_Formula.GetSpeedCurveSlopeQVal(true, i, points, 3000));
            Assert.Equal(0, m_Formula.GetSpeedCurveSlopeQVal(true, 10, points, 3000));
        }

        [Fact]
        public void ClosedLoopCurveScalesRpmBySpeedBase()
        {
            // Target speed 0, 1000, ..., 10000 rpm against a speed base of 5000 rpm.
            List<Point> points = Curve(1000);

            Assert.Equal(32767, m_Formula.GetSpeedCurveOffsetVal(false, 5, points, 5000));
            // The offset step is 1000 / 5000 x 32767 = 6553 and the begin step is 3277. 6553 x
            // 1024 / 3277 = 2047.7, which rounds to 2048.
            Assert.Equal(2048, m_Formula.GetSpeedCurveSlopeQVal(false, 0, points, 5000));
            Assert.Equal(0, m_Formula.GetSpeedCurveSlopeQVal(false, 10, points, 5000));
            Assert.Equal(0, m_Formula.GetSpeedCurveOffsetVal(false, 5, points, 0));
        }

        [Fact]
        public void SlopeIsZeroWhereTwoBeginsAreEqual()
        {
            List<Point> points = new List<Point> { new Point(20, 10), new Point(20, 50), new Point(40, 60) };

            // Both begins are 20 %, so dBegin is 0 and the method returns 0 without dividing.
            Assert.Equal(0, m_Formula.GetSpeedCurveSlopeQVal(true, 0, points, 0));
        }

        [Fact]
        public void SpeedKTurnsHallCountIntoQ15SpeedAndMinSpeedIntoCount()
        {
            uint speedK = m_Formula.CalcSPEED_K(2, 3000);

            // 60 x 187500 x 32767 / (2 x 3000) = 1875 x 32767 = 61438125.
            Assert.Equal(61438125u, speedK);
            // SetDisplayVal's inverse: a count of 1875 is full scale, that is 3000 rpm.
            Assert.Equal(32767u, speedK / 1875);
            // 300 rpm gives speedQ 3276.7, which rounds to 3277. 61438125 / 3277 = 18748.3, which
            // rounds to 18748.
            Assert.Equal(18748, m_Formula.CalcMinSpeedRPM(300, 2, 3000));
        }

        [Fact]
        public void ZeroSpeedBaseGivesZeroInsteadOfDividing()
        {
            Assert.Equal(0u, m_Formula.CalcSPEED_K(2, 0));
            Assert.Equal(0, m_Formula.CalcMinSpeedRPM(300, 2, 0));
        }

        [Fact]
        public void PwmPeriodIsClockCountsCappedAndRealFrequencyFollowsIt()
        {
            Assert.Equal(1200, m_Formula.CalcPwmFreq(20000));
            // 24e6 / 7000 = 3428.6 rounds to a period of 3429, and 24e6 / 3429 = 6999.125.
            Assert.Equal(6999.125f, m_Formula.CalcPwmFreq_F(7000), 3);
            // 24e6 / 1 exceeds 65535, so the period is capped at 65535.
            Assert.Equal(65535, m_Formula.CalcPwmFreq(1));
            // Feeding the real frequency back gives the 3429-count period again.
            Assert.Equal(3429u, m_Formula.CalcPWMDDR_K(m_Formula.CalcPwmFreq_F(7000)));
        }

        [Fact]
        public void ZeroPwmFrequencyGivesZeroPeriodFrequencyAndK()
        {
            Assert.Equal(0, m_Formula.CalcPwmFreq(0));
            Assert.Equal(0f, m_Formula.CalcPwmFreq_F(0));
            Assert.Equal(0u, m_Formula.CalcPWMDDR_K(0));
        }
    }
}
