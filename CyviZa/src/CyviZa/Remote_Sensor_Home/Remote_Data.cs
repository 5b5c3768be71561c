/*
 * Home-wide sensor reply: Sensor_Data holds one entry per window, each with its list of readings,
 * plus Ack and Error.
 */
using System;

namespace CyviZa.Remote_Sensor_Home
{
    public class Remote_Data
    {
        public Home_Data Home_Data = new Home_Data();
        public Sensor_Data[] Sensor_Data = null;
        public Boolean Ack = false;
        public Error Error = null;
    }

    public class Room_Data
    {
        public int Id_Room = 0;
    }

    public class Sensor
    {
        public int Op = 0;
        public String Date = null;
        public double Value = 0.0;
    }

    public class Sensors
    {
        public int Op = 0;
        public String Date = null;
        public double Value = 0.0;
    }

    /// <summary>
    /// Groups readings by window. Each Sensors entry gives the operation, the date and the value
    /// measured for that window.
    /// </summary>
    public class Sensor_Data
    {
        public String Id_Window = null;
        public Sensors[] Sensors = null;
    }
}
