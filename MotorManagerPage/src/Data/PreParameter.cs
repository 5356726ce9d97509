/*
 * Holds thirteen parameter values, ten integers and three flags, as plain auto-properties without
 * change notification, so a bound view does not see a property that changes after binding. The
 * numbered comments count the properties in declaration order.
 */
namespace MotorManagerPage.Data
{
    public class PreParameter
    {
        //1
        public int fixedPaddleData { get; set; }
        //2
        public int lockProtectionTimeData { get; set; }
        //3
        public int storageCycleTimeData { get; set; }
        //4
        public bool beepOnClickData { get; set; }
        //5
        public bool overcurrentProtectionData { get; set; }
        //6
        public bool stallProtectionData { get; set; }
        //7
        public int hwCanMsg1RateData { get; set; }
        //8
        public int hwCanMsg2RateData { get; set; }
        //9
        public int hwCanMsg3RateData { get; set; }
        //10
        public int droneCanStatusRateData { get; set; }
        //11
        public int droneCanNodeStatusRateData { get; set; }
        //12
        public int responseData { get; set; }
        //13
        public int stabilityData { get; set; }
    }
}
