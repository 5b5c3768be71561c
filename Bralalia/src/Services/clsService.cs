using System.Collections;
using Android.App;
using AndroidX.Fragment.App;
using Bralalia.Linkers.Devices;
using Modelo.Habitaciones;
using Modelo.Servicios;
using Modelo.Ventanas;
using Modelo.Viviendas;

namespace Bralalia.Services
{
    /// <summary>
    /// The service tabs of a window, room or home: the list loaded by Controlador.Servicios.clsService
    /// (titles, count), plus the fragment and icon of each tab. Each service id has its own tab
    /// fragment; an inactive service, an empty list or an unknown id gets the "no services" page.
    /// </summary>
    public class clsService : Controlador.Servicios.clsService
    {
        public clsService(VentanaTable ventana) : base(ventana) { }
        public clsService(HabitacionTable habitacion) : base(habitacion) { }
        public clsService(ViviendaTable vivienda) : base(vivienda) { }

        /// <summary>
        /// Callers reach the services of a window through Services.getServices(Id_Window).
        /// </summary>
        public new clsService Services
        {
            get { return this; }
        }

        /// <summary>
        /// Reloads the window's service list.
        /// </summary>
        public void initService(VentanaTable ventana)
        {
            base.Services = ServicioDatabase.GetDatabase().getServiceFragment(ventana.Id_Window);
        }

        /// <summary>
        /// Id_Service of the active service at Position, or null.
        /// </summary>
        private string getServiceId(int Position)
        {
            if (isActive(Position))
                return base.Services[Position].Id_Service;
            return null;
        }

        public Fragment getFragmentService(int Position, VentanaTable ventana)
        {
            switch (getServiceId(Position))
            {
                case "S1": return new Window.Apertura.ServicesFragmentApertura(ventana);
                case "S2": return new Window.Temperatura.ServicesFragmentTemperatura(ventana);
                // Essential devices (ESP32, type 3) have their own blind page.
                case "S3":
                    if (LinkerDeviceType.get(ventana.Id_Window) == 3)
                        return new Window.Essential.Persiana.ServicesFragmentPersiana(ventana);
                    return new Window.Compact.Persiana.ServicesFragmentPersiana(ventana);
                case "S5": return new Window.Action.ServicesFragmentWindow(ventana);
                case "S6": return new Window.Light.ServicesFragmentLight(ventana);
                case "S7": return new Window.Co2.ServicesFragmentCo2(ventana);
                case "S8": return new Window.Cerradura.ServicesFragmentCerradura(ventana);
                default: return new Home.None.ServicesRoomFragmentNone();
            }
        }

        public Fragment getFragmentServiceRoom(int Position, HabitacionTable habitacion)
        {
            switch (getServiceId(Position))
            {
                case "S1": return new Room.Apertura.ServicesFragmentAperturaRoom(habitacion);
                case "S2": return new Room.Temperatura.ServicesFragmentTemperaturaRoom(habitacion);
                case "S3": return new Room.Compact.Persiana.ServicesFragmentPersianaRoom(habitacion);
                case "S5": return new Room.ServicesFragmentWindowActionRoom(habitacion);
                case "S6": return new Room.Light.ServicesFragmentLightRoom(habitacion);
                case "S7": return new Room.Co2.ServicesFragmentCo2Room(habitacion);
                case "S8": return new Window.Cerradura.ServicesFragmentCerraduraRoom(habitacion);
                default: return new Home.None.ServicesRoomFragmentNone();
            }
        }

        public Fragment getFragmentServiceHome(int Position, ViviendaTable vivienda)
        {
            switch (getServiceId(Position))
            {
                case "S1": return new AperturaHomeService.Apertura.ServicesFragmentAperturaHome(vivienda);
                case "S2": return new Home.Temperatura.ServicesFragmentTemperaturaHome(vivienda);
                case "S3": return new Home.Compact.Persiana.ServicesFragmentPersianaHome(vivienda);
                case "S5": return new Home.ServicesFragmentWindowActionHome(vivienda);
                case "S6": return new Home.Light.ServicesFragmentLightHome(vivienda);
                case "S7": return new Home.Co2.ServicesFragmentCo2Home(vivienda);
                case "S8": return new Window.Cerradura.ServicesFragmentCerraduraHome(vivienda);
                default: return new Home.None.ServicesHomeFragmentNone();
            }
        }

        /// <summary>
        /// Drawable id of each loaded service, in tab order (ServicioTable.Img_Servicio, e.g.
        /// "drawable/services_img_co2"); 0 when the app has no such drawable.
        /// </summary>
        public ArrayList getIcons(Activity activity)
        {
            ArrayList Icons = new ArrayList();
            foreach (ServicioTable Service in base.Services)
            {
                Icons.Add(activity.Resources.GetIdentifier(Service.Img_Servicio, "drawable", activity.PackageName));
            }
            return Icons;
        }
    }
}
