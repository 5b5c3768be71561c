using System;
using System.Linq;
using System.Threading.Tasks;
using Core.Communications.Vinculation;
using Core.Environment;
using Core.Errors;
using Core.Union.LinkControl;
using Modelo.Device;
using Modelo.Wifi;

namespace Bralalia.Linkers.Ajustes.Configurador.Esp32
{
    /// <summary>
    /// Links ESP32 devices to the current home: finds them with smart config, then sends each one
    /// the home token. Every send is recorded in LinkControl for the wizard to count.
    /// </summary>
    public static class LinkerUnionEsp32
    {
        public static String Error_Message;
        public static clsLinkControl LinkControl = new clsLinkControl();

        /// <summary>
        /// Runs smart config and stores the devices found under the current home.
        /// </summary>
        public static async Task<Boolean> execute()
        {
            try
            {
                clsEsp32 Esp32 = new clsEsp32();

                if (await Esp32.execute() && Esp32.save())
                {
                    return true;
                }

                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                return false;
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                return false;
            }
        }

        /// <summary>
        /// ap: the phone is joined to the device's own access point, which gets the home token and
        /// the home Wi-Fi. Otherwise every stored device of the home gets the home token on the home
        /// network. True when at least one send went through.
        /// </summary>
        public static async Task<Boolean> localRequest(Boolean ap)
        {
            try
            {
                Error_Message = null;

                if (ap)
                {
                    WifiTable Wifi = clsVAssistant.GetWifi();
                    LinkItem Item = new LinkItem();
                    Item.Connection = await new clsCommunication().sendAP(clsEnvironment.Ip_Ap_Esp32, clsEnvironment.HomeToken, Wifi.SSID, Wifi.Pass);
                    LinkControl.add(Item);
                }
                else
                {
                    foreach (DeviceTable Device in DeviceDatabase.GetDatabase().getHome(clsEnvironment.Home).ToList())
                    {
                        LinkItem Item = new LinkItem();
                        Item.Connection = await new clsCommunication().send(Device.Ip, clsEnvironment.HomeToken);
                        LinkControl.add(Item);
                    }
                }

                if (LinkControl.get().Any(Item => Item.Connection))
                {
                    return true;
                }

                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                return false;
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                return false;
            }
        }
    }
}
