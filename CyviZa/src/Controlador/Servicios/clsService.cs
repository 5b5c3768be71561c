using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Modelo.Habitaciones;
using Modelo.Servicios;
using Modelo.Ventanas;
using Modelo.Viviendas;

namespace Controlador.Servicios
{
    /// <summary>
    /// Holds one service's fields or the list of services loaded for a window, room or home; the
    /// list constructors leave the single-service fields at their defaults.
    /// </summary>
    public class clsService
    {
        /// <summary>
        /// Carga todos los servicios disponibles de la Ventana
        /// </summary>
        /// <param name="ventana"></param>
        public clsService(VentanaTable ventana)
        {
            // Loads only the services stored under this window's Id_Window; the list is read once
            // here and not refreshed later.
            Services = ServicioDatabase.GetDatabase().getServiceFragment(ventana.Id_Window);
        }
        /// <summary>
        /// Carga los servicios disponibles de la Habitación
        /// </summary>
        /// <param name="habitacion"></param>
        public clsService(HabitacionTable habitacion)
        {
            // A room is looked up by both home and room id, so the same room id under another home
            // gives a different list.
            Services = ServicioDatabase.GetDatabase().getServiceFragmentRoom(habitacion.Id_Home, habitacion.Id_Room);
        }
        /// <summary>
        /// Carga los servicios disponibles de la Vivienda
        /// </summary>
        /// <param name="vivienda"></param>
        public clsService(ViviendaTable vivienda)
        {
            Services = ServicioDatabase.GetDatabase().getServiceFragmentHome(vivienda.Id_Home);
        }

        /// <summary>
        /// Variables del Servicio
        /// </summary>
        public List<ServicioTable> Services;
        public string Codigo_Servicio;
        public string Codigo_Ventana;                                   
        public string Img;
        public string Img2;
        public string Nombre;                                   
        public int Activo;
        public int Visible;
        public int ImgActive = 1;
        public int Grupo;
        public string Id;
        public int Element;
        public int Id_Control;

        //Manejo de excepciones
        public string Error = null;

        /// <summary>
        /// Constructor de la Clase (POO).
        /// </summary>
        /// <param name="Codigo_Servicio">Código del Servicio.</param>
        /// <param name="Codigo_Ventana">Código de la Ventana a la que pertenece el servicio.</param>
        /// <param name="Img">Imagen del Servicio.</param>
        /// <param name="Nombre">Nombre del Servicio</param>
        /// <param name="Activo">1 = El servicio está activo - 0 = El servicio no está Activo</param>
        /// <param name="Visible">1 El Servicio es visible / 0 El servicio no es visible</param>
        /// <param name="Grupo">Define grupo de Servicios</param>
        /// <param name="Id">Id interno de cada servicio</param>
        /// <param name="Element">Define el tipo de servicio</param>
        public clsService(string Codigo_Servicio,string Codigo_Ventana,string Img,string Nombre,
                                 int Activo, int Visible, int Grupo, string Id, int Element)
        {
            this.Codigo_Servicio = Codigo_Servicio;
            this.Codigo_Ventana = Codigo_Ventana;
            this.Img = Img;
            this.Nombre = Nombre;
            this.Activo = Activo;
            this.Visible = Visible;
            this.Grupo = Grupo;
            this.Id = Id;
            this.Element = Element;
        }

        /// <summary>
        /// Constructor de la Clase (POO).
        /// </summary>
        public clsService()
        {
        }

        /// <summary>
        /// Determina si el fragmento de Servicio está Activo o no
        /// </summary>
        /// <param name="Position">Posición dentro de la lista de servicios.</param>
        /// <returns>
        /// TRUE: El servicio está activo.
        /// FALSE: El servicio no está activo.
        /// </returns>
        public bool isActive(int Position)
        {
            // Any failure, including a Position outside the list or a null Services, is reported
            // as not active rather than thrown.
            try
            {
                // Only the value 1 counts as active; any other number is treated as inactive.
                if(Services[Position].Activo == 1)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Obtiene el título del Fragmento de Servicio dependiendo de su posición dentro de la lista de servicios cargada.
        /// </summary>
        /// <param name="Position">Posición dentro de la lista que obtiene el título del servicio.</param>
        /// <returns>Título del Servicio</returns>
        public string getFragmentServiceTitle(int Position)
        {
            try
            {
                // Inactive services return null just like an out-of-range Position, so callers
                // cannot tell the two cases apart.
                if (Services[Position].Activo == 1)
                    return Services[Position].Title;
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Obtiene los servicios cargados
        /// </summary>
        /// <returns></returns>
        public List<ServicioTable> getIcons()
        {
            // Returns the same list instance, not a copy, so changes made by the caller show up
            // here too.
            return Services;
        }

        public List<ServicioTable> getServices(string Window)
        {
            return ServicioDatabase.GetDatabase().getServicesWindow(Window);
        }

        public int numTabs()
        {
            // Throws if this object was built with a constructor that does not load Services.
            return Services.Count();
        }

        public string getImgActive()
        {
            // Each call swaps Img and Img2 and returns the new Img, so calling it twice returns
            // the first image again.
            string tmp;
            tmp = Img;
            Img = Img2;
            Img2 = tmp;
            return Img;
        }

        /// <summary>
        /// Toggles the stored reverse flag: a flag that is currently set is written as 0, otherwise
        /// as 1.
        /// </summary>
        public bool setReverse(string Codigo_Ventana, string Codigo_Servicio)
        {
            try
            {
                // isReverse takes the service code first and the window code second, the opposite
                // order of this method's parameters.
                if (ServicioDatabase.GetDatabase().isReverse(Codigo_Servicio, Codigo_Ventana))
                    return ServicioDatabase.GetDatabase().setReverse(Codigo_Ventana, Codigo_Servicio, 0);
                else
                    return ServicioDatabase.GetDatabase().setReverse(Codigo_Ventana, Codigo_Servicio, 1);
            }
            catch
            {
                return false;
            }
        }

        public bool isReverse(string Codigo_Ventana, string Codigo_Servicio)
        {
            try
            {
                // The arguments are passed to the database in service, window order.
                return ServicioDatabase.GetDatabase().isReverse(Codigo_Servicio, Codigo_Ventana);
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Process-wide shared lists of services; ServicesAct and SensorServices are rebuilt on each
    /// query, so earlier results are overwritten.
    /// </summary>
    static class Services
    {

        public static bool clearListServices()
        {
            try
            {
                ListServices.Clear();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool clearServicesAct()
        {
            try
            {
                ServicesAct.Clear();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool clearSensorServices()
        {
            try
            {
                SensorServices.Clear();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool addService(clsService service)
        {
            try
            {
                ListServices.Add(service);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool delService(clsService service)
        {
            try
            {
                // Removing a service that is not in the list does nothing and still returns true.
                ListServices.Remove(service);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static ArrayList ListServices = new ArrayList();
        public static ArrayList ServicesAct = new ArrayList();
        public static ArrayList SensorServices = new ArrayList();

        /// <summary>
        /// Returns the first service matching both window and service code, or null when none
        /// matches.
        /// </summary>
        public static clsService getService(string Codigo_Servicio, string Codigo_Ventana)
        {
            try
            {
                var entries = from service in ListServices.Cast<clsService>()
                              where service.Codigo_Ventana == Codigo_Ventana && service.Codigo_Servicio == Codigo_Servicio
                              select service;
                if (entries.Count() > 0)
                    return entries.ElementAt(0);
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        public static bool getServices(string Codigo_Ventana)
        {
            try
            {
                // ServicesAct is cleared first, so it only holds the services of the last window
                // queried.
                clearServicesAct();
                var entries = from service in ListServices.Cast<clsService>()
                              where service.Codigo_Ventana == Codigo_Ventana
                              select service;
                foreach (var service in entries)
                {
                    ServicesAct.Add(service);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Searches only ServicesAct, so getServices must have been called for the wanted window
        /// beforehand.
        /// </summary>
        public static clsService getServiceAct(string Codigo_Servicio)
        {
            try
            {
                var entries = from service in ServicesAct.Cast<clsService>()
                              where service.Codigo_Servicio == Codigo_Servicio
                              select service;
                if (entries.Count() > 0)
                    return entries.ElementAt(0);
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Matches on Id_Control, not on the string Id field.
        /// </summary>
        public static clsService getById(int Id)
        {
            try
            {
                var entries = from service in ServicesAct.Cast<clsService>()
                              where service.Id_Control == Id
                              select service;
                if (entries.Count() > 0)
                    return entries.ElementAt(0);
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        public static ArrayList getByGroup(int Group)
        {
            try
            {
                // The returned ArrayList is the shared SensorServices instance, which the next
                // call to getByGroup clears and refills.
                clearSensorServices();
                var entries = from service in ServicesAct.Cast<clsService>()
                              where service.Grupo == Group
                              select service;
                foreach (var service in entries)
                {
                    SensorServices.Add(service);
                }
                return SensorServices;
            }
            catch
            {
                return null;
            }
        }

    }
}
