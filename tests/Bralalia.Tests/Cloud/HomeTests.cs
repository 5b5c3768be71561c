using System.Linq;
using Core.Environment;
using CyviZa.Associate_User;
using CyviZa.Create_Home;
using CyviZa.Create_Room;
using CyviZa.Delete_Home;
using CyviZa.Delete_Room;
using CyviZa.Generate_Invitation;
using CyviZa.Leave_Home;
using CyviZa.List_Associates;
using CyviZa.Update_Home;
using CyviZa.Update_Room;
using Xunit;

namespace Bralalia.Tests.Cloud
{
    [Collection("Server")]
    public class HomeTests
    {
        [Fact]
        public void HomeCreateListUpdateDelete()
        {
            var l = Stand.Login();
            var h = new clsCreateHome().createDo(l.Id_User, l.Pin, "Casa de campo");
            Assert.True(h.Ack);
            Assert.False(string.IsNullOrEmpty(h.HomeKey));

            var listed = Stand.Building(h.Id_Home);
            Assert.Equal("Casa de campo", listed.Name);
            Assert.Equal(h.HomeKey, listed.HomeKey);
            Assert.Equal(h.MasterKey, listed.MasterKey);

            Assert.True(new clsUpdateHome().updateDo(l.Id_User, l.Pin, h.Id_Home, "Piso", "centro").Ack);
            Assert.Equal("centro", Stand.Building(h.Id_Home).Description);

            Assert.True(new clsDeleteHome().deleteDo(l.Id_User, l.Pin, h.Id_Home).Ack);
            Assert.Null(Stand.Building(h.Id_Home));
        }

        [Fact]
        public void RoomCreateUpdateDelete()
        {
            var l = Stand.Login();
            var h = Stand.Home();
            var r = new clsCreateRoom().createDo(l.Id_User, l.Pin, h.Id_Home, "Salón", "abajo");
            Assert.True(r.Ack);
            Assert.Equal("Salón", Stand.Building(h.Id_Home).Rooms.Single().Room.Name);

            Assert.True(new clsUpdateRoom().updateDo(l.Id_User, l.Pin, h.Id_Home, r.Id_Room, "Cocina", "").Ack);
            Assert.Equal("Cocina", Stand.Building(h.Id_Home).Rooms.Single().Room.Name);

            Assert.True(new clsDeleteRoom().deleteDo(l.Id_User, l.Pin, h.Id_Home, r.Id_Room).Ack);
            Assert.Empty(Stand.Building(h.Id_Home).Rooms);
        }

        [Fact]
        public void InvitationAssociatesAndLeave()
        {
            var owner = Stand.Login();
            var h = Stand.Home("Compartida");
            var inv = new clsGenerateInvitation().generateDo(owner.Id_User, owner.Pin, h.Id_Home);
            Assert.True(inv.Ack);

            var guest = Stand.Login();
            Assert.True(new clsAssociateUser().associateDo(guest.Id_User, guest.Pin, inv.Invitation).Ack);
            Assert.Equal("Compartida", Stand.Building(h.Id_Home).Name);

            var list = new clsListAssociates().getDo(owner.Id_User, owner.Pin, h.Id_Home);
            Assert.Equal(guest.Id_User, list.List_Associates.Single().User.Id_User);

            Assert.True(new LeaveHome().leaveDo(guest.Id_User, guest.Pin, h.Id_Home, guest.Id_User).Ack);
            Assert.Null(Stand.Building(h.Id_Home));
            Assert.Empty(new clsListAssociates().getDo(owner.Id_User, owner.Pin, h.Id_Home).List_Associates);
        }
    }
}
