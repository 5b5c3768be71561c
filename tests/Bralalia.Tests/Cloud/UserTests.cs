using Core.Environment;
using CyviZa.Change_User_Pass;
using CyviZa.Delete_User;
using CyviZa.Login;
using CyviZa.Refresh_Token;
using CyviZa.Register;
using Xunit;

namespace Bralalia.Tests.Cloud
{
    [Collection("Server")]
    public class UserTests
    {
        [Fact]
        public void RegisterLoginAndWrongPassword()
        {
            string user = Stand.NewUser();
            var t = new CyviZa.Temporally_Token.TToken().getToken(user);
            Assert.True(t.Remote_Data.Ack);

            var r = new clsUserRegister().registerDo(t.Remote_Data.Token, "clave1");
            Assert.True(r.Id_User > 0);
            Assert.False(string.IsNullOrEmpty(r.Puk));

            var l = new clsLogin().loginDo(user, "clave1");
            Assert.True(l.Ack);
            Assert.Equal(r.Id_User, l.Id_User);

            var bad = new clsLogin().loginDo(user, "otra");
            Assert.False(bad.Ack);
            Assert.Equal(0, bad.Id_User);
            Assert.NotNull(bad.Error.Error_Message);

            // A name and a password with characters that a query string reserves are kept as typed.
            string other = "ana+" + Stand.NewUser();
            new clsUserRegister().registerDo(new CyviZa.Temporally_Token.TToken().getToken(other).Remote_Data.Token, "c+la&ve=1");
            Assert.True(new clsLogin().loginDo(other, "c+la&ve=1").Ack);
        }

        [Fact]
        public void TokenRefreshAndRecovery()
        {
            string user = Stand.NewUser();
            var l = Stand.Login(user);

            var fresh = new clsRefreshToken().changeDo(l.Id_User, l.Pin, l.Puk);
            Assert.True(fresh.Ack);
            Assert.NotEqual(l.Pin, fresh.Pin);

            var rec = new CyviZa.Recovery_Token.TToken();
            Assert.True(rec.getToken(user).Ack);
            Assert.True(new clsUserRegister().registerDo(rec.Token, "nueva").Id_User == l.Id_User);
            Assert.True(new clsLogin().loginDo(user, "nueva").Ack);
        }

        [Fact]
        public void ChangePasswordAndDeleteUser()
        {
            string user = Stand.NewUser();
            var l = Stand.Login(user);

            Assert.True(new clsChangeUserPass().changeDo(l.Id_User, l.Pin, "otra clave").Ack);
            Assert.False(new clsLogin().loginDo(user, "clave1").Ack);
            var l2 = new clsLogin().loginDo(user, "otra clave");
            Assert.True(l2.Ack);

            Assert.True(new clsDeleteUser().deleteDo(l2.Id_User, l2.Pin).Ack);
            Assert.False(new clsLogin().loginDo(user, "otra clave").Ack);
        }
    }
}
