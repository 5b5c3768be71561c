/*
 * Read-only lookups of service rows for a window, for a room within a home, or for a home, each
 * taking either ids or the matching table object. Every overload turns any exception, including
 * one from a null table argument, into a null result. Callers must therefore tell null (failure)
 * apart from an empty list.
 */
using System.Collections.Generic; 
using System.Linq;
using Modelo.Habitaciones;
using Modelo.Servicios;
using Modelo.Viviendas;
using Modelo.Ventanas;

namespace Bralalia.Linkers.Services {
    static public class LinkerGetServices {
        #region Member Funcitons public
        /// <summary>
        /// The window lookups build a new list from the query with ToList. The room and home
        /// lookups return the list the database call gives directly.
        /// </summary>
        static public List<ServicioTable> get_Services (string Id_Window) {
            try{
                return ServicioDatabase.GetDatabase().GetAllByVentana(Id_Window).ToList();
            }catch {
                return null;
            }
        }
        static public List<ServicioTable> get_Services(int Id_Home, int Id_Room) {
            try {
                return ServicioDatabase.GetDatabase().getServiceFragmentRoom(Id_Home, Id_Room);
            } catch {
                return null;
            }
        }
        static public List<ServicioTable> get_Services(int Id_Home) {
            try {
                return ServicioDatabase.GetDatabase().getServiceFragmentHome(Id_Home);
            } catch {
                return null;
            }
        }
        /// <summary>
        /// Reads Window.Id_Window; a null Window throws and the result is null.
        /// </summary>
        static public List<ServicioTable> get_Services(VentanaTable Window) {
            try {
                return ServicioDatabase.GetDatabase().GetAllByVentana(Window.Id_Window).ToList();
            } catch {
                return null;
            }
        }
        /// <summary>
        /// Reads Id_Home and Id_Room from the room row itself, so the home does not have to be
        /// passed separately.
        /// </summary>
        static public List<ServicioTable> get_Services(HabitacionTable Room) {
            try {
                return ServicioDatabase.GetDatabase().getServiceFragmentRoom(Room.Id_Home,Room.Id_Room);
            } catch {
                return null;
            }
        }
        /// <summary>
        /// Reads only Id_Home from the home row; a null Home gives null.
        /// </summary>
        static public List<ServicioTable> get_Services(ViviendaTable Home) {
            try {
                return ServicioDatabase.GetDatabase().getServiceFragmentHome(Home.Id_Home);
            } catch {
                return null;
            }
        }
        #endregion
    }
}
