namespace Core.Connection.P_802_11.Free.v1
{
    /// <summary>
    /// Dispositivos de la primera versión: el mismo TCP que v2, sin el saludo HELLO (lo hace el
    /// llamador).
    /// </summary>
    public class clsConnection : v2.clsConnection
    {
    }
}
