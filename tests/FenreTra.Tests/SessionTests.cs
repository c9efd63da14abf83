// Part of the tests: sign-in, accounts, register, recover password, menu, account alerts, about, help, recharge.
using System.Text;
using FenreTraApi;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenreTra.Tests
{
    /// <summary>
    /// Shares the server collection and its store with NotesTests, so accounts and mails added here
    /// stay for later tests.
    /// </summary>
    [Collection("server")]
    public class SessionTests : AppTest
    {
        public SessionTests(ServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// Types both fields and taps login. The returned screen may be an alert, the account list
        /// or the start page, depending on the account.
        /// </summary>
        string Login(string email, string password)
        {
            Do("type txtEmail " + email);
            Do("type txtPassword " + password);
            return Do("tap btnLogin");
        }

        // A new account through the stand-in's register route, then its plan set as the test needs.
        string NewUser(int documents = 100, int days = 30)
        {
            // Eight hex characters of a new GUID give a new address on each call, because
            // registrations stay in the shared store.
            string email = "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@prueba.cr";
            // The using declaration disposes the client when NewUser returns.
            using var http = new HttpClient();
            var body = new JObject { ["nombre"] = "Prueba", ["identificacionTipo"] = "01", ["identificacion"] = "101110111", ["email"] = email, ["password"] = "clave123" };
            // Result blocks until the POST completes, and EnsureSuccessStatusCode throws on a
            // non-success status, so a refused registration fails the test right here.
            http.PostAsync(Server.Url + "prodv3/api/Cuenta/Register", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            // The stored account is edited in place to set its plan. For example, days: 5 causes
            // the expiry notice, -3 the expired notice and documents: 10 the low-documents notice.
            var cuenta = Store.Find("Cuenta", "Email", email);
            cuenta["planDocumentos"] = documents;
            cuenta["planDias"] = days;
            return email;
        }

        [Fact]
        public void SeededUserLandsOnStartPage()
        {
            Assert.StartsWith("== Facturas ==", SignIn());
        }

        [Fact]
        public void TwoAccountsPickOne()
        {
            Boot();
            var screen = Login("dos@fenretra.test", "dos12345");
            Assert.Contains("Tienda Dos", screen);
            Assert.Contains("Taller Tres", screen);
            // Seleccionar before choosing an account is refused with a message.
            Assert.Contains("Debe seleccionar una cuenta.", Do("tap Seleccionar"));
            Do("answer Aceptar");
            Do("select lstCuentas 1");
            Assert.StartsWith("== Facturas ==", Do("tap Seleccionar"));
            Do("menu");
            // The About page names the chosen account, which confirms that row 1 was the one used.
            Assert.Contains("Tienda Dos S.A.", Do("select navigationDrawerList Acerca de"));
        }

        // A refused sign-in after Back from the account list shows its message and stays on the login page.
        [Fact]
        public void RefusedSignInAfterBackFromAccounts()
        {
            Boot();
            Assert.Contains("Tienda Dos", Login("dos@fenretra.test", "dos12345"));
            Do("back");
            // After Back from the account list, the same user with a wrong password must get the
            // refusal and stay on login.
            Assert.Contains("No se encontró una cuenta activa para este usuario.", Login("dos@fenretra.test", "otra12345"));
            Assert.StartsWith("== LoginPage ==", Do("answer Aceptar"));
        }

        [Fact]
        public void RememberMeOnNextStart()
        {
            Boot();
            Do("check chkRemember");
            Login("dos@fenretra.test", "dos12345");
            Do("select lstCuentas 1");
            Do("tap Seleccionar");
            // Replacing App with a new Start acts as the next launch, which must restore the
            // remembered e-mail and the ticked box.
            App = Start();
            var screen = App.Screen();
            Assert.Contains("txtEmail [Ingrese el correo electrónico]: dos@fenretra.test", screen);
            Assert.Contains("chkRemember: on", screen);
            // The second check clears the box, so the following launch shows an empty e-mail
            // entry, ending in "\n" right after the colon.
            Do("check chkRemember");
            Do("tap btnLogin");
            Do("select lstCuentas 1");
            Do("tap Seleccionar");
            App = Start();
            Assert.Contains("txtEmail [Ingrese el correo electrónico]: \n", App.Screen());
        }

        /// <summary>
        /// The rows cover an empty address, an address without a dot in the domain, an empty
        /// password, a five-character password and a wrong password; each must show its message and
        /// return to login.
        /// </summary>
        [Theory]
        [InlineData("", "demo1234", "Debe ingresar un correo electrónico válido.")]
        [InlineData("demo@fenretra", "demo1234", "Debe ingresar un correo electrónico válido.")]
        [InlineData("demo@fenretra.test", "", "Debe ingresar la contraseña.")]
        [InlineData("demo@fenretra.test", "demo1", "La contraseña debe tener al menos 6 caracteres.")]
        [InlineData("demo@fenretra.test", "demo12345", "No se encontró una cuenta activa para este usuario.")]
        public void BadSignInStaysOnLogin(string email, string password, string message)
        {
            Boot();
            Assert.Contains(message, Login(email, password));
            Assert.StartsWith("== LoginPage ==", Do("answer Aceptar"));
        }

        [Fact]
        public void RegisterThenSignIn()
        {
            Boot();
            Do("tap Regístrese ahora");
            Do("type txtName Mi Pulpería");
            Do("pick typeIdPicker Cédula Física");
            Do("type txtId 1234");
            Do("type txtEmail pulperia@prueba.cr");
            Do("type txtPassword clave123");
            // "1234" doesn't fit the Cédula Física type, while the nine-digit id below is
            // accepted.
            Assert.Contains("La identificación no corresponde a su tipo", Do("tap Registrarse"));
            Do("answer Aceptar");
            Do("type txtId 112223333");
            Assert.Contains("Su registro se completó correctamente.", Do("tap Registrarse"));
            Assert.StartsWith("== LoginPage ==", Do("answer Aceptar"));
            Assert.StartsWith("== Facturas ==", Login("pulperia@prueba.cr", "clave123"));
        }

        [Fact]
        public void RecoverPasswordKnownAndUnknown()
        {
            string email = NewUser();
            Boot();
            Do("tap ¿Olvidó su contraseña?");
            Do("type Ingrese el correo electrónico nadie@prueba.cr");
            // An unknown address can't be mailed. The known one is mailed, and the mail is
            // recorded in Correo.
            Assert.Contains("No se pudo enviar el correo", Do("tap Enviar"));
            Do("answer Aceptar");
            Do("type Ingrese el correo electrónico " + email);
            Assert.Contains("Le enviamos un correo electrónico", Do("tap Enviar"));
            Do("answer Aceptar");
            Assert.Contains(Store.All("Correo"), m => (string)m["para"] == email);
            Assert.StartsWith("== LoginPage ==", Do("tap Iniciar sesión"));
        }

        // The temporary password opens every account of the e-mail, and the old one opens none.
        [Fact]
        public void RecoverPasswordOfAUserWithTwoAccounts()
        {
            // The finally block restores the password, because other tests sign in as this user
            // with "dos12345" against the same store.
            try
            {
                Boot();
                Do("tap ¿Olvidó su contraseña?");
                Do("type Ingrese el correo electrónico dos@fenretra.test");
                Do("tap Enviar");
                Do("answer Aceptar");
                // Takes the fifth space-separated word of the newest mail body and drops its
                // trailing period to get the temporary password, so this depends on the wording of
                // that mail.
                string temporal = ((string)Store.All("Correo").Last()["cuerpo"]).Split(' ')[4].TrimEnd('.');
                Do("tap Iniciar sesión");
                // Once the temporary password is issued, the old one opens no account.
                Assert.Contains("No se encontró una cuenta activa para este usuario.", Login("dos@fenretra.test", "dos12345"));
                Do("answer Aceptar");
                var accounts = Login("dos@fenretra.test", temporal);
                Assert.Contains("Tienda Dos", accounts);
                Assert.Contains("Taller Tres", accounts);
                Do("select lstCuentas Taller Tres");
                // Taller Tres opens on its own notice: its plan of 20 documents is nearly used.
                Assert.Contains("Su plan ya no tiene documentos disponibles", Do("tap Seleccionar"));
            }
            finally
            {
                // Resets every Usuario with this e-mail, one per account, back to the old
                // password.
                Store.All("Usuario").Where(u => (string)u["Email"] == "dos@fenretra.test").ToList().ForEach(u => u["Password"] = "dos12345");
            }
        }

        [Fact]
        public void FaqFromLoginContactAndMailLink()
        {
            Boot();
            Assert.Contains("¿Cómo creo una cuenta?", Do("tap Ayuda"));
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured while the mail link is tapped and restored in finally,
            // even if the tap throws. The link is expected to be written to the console as a
            // mailto address.
            Console.SetOut(output);
            try
            {
                Do("tap soporte@invoicing.example");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("mailto:soporte@invoicing.example", output.ToString());
            // The Go link opens another page, and two Backs lead back to login.
            Assert.StartsWith("== Northwind ==", Do("tap Go"));
            Do("back");
            Assert.StartsWith("== LoginPage ==", Do("back"));
        }

        [Fact]
        public void MenuEntriesOpenTheirPagesAndLogout()
        {
            SignIn();
            // Entries 1 to 15 are picked by index, and each must leave the menu page.
            for (int i = 1; i <= 15; i++)
            {
                Do("menu");
                Assert.DoesNotContain("== Menú ==", Do("select navigationDrawerList " + i));
            }
            Do("menu");
            // The menu image returns to the start page.
            Assert.StartsWith("== Facturas ==", Do("tap imgMenu"));
            Do("menu");
            Assert.StartsWith("== LoginPage ==", Do("select navigationDrawerList Cerrar sesión"));
        }

        [Fact]
        public void ExpiringPlanAlertOncePerDay()
        {
            string email = NewUser(days: 5);
            Boot();
            var screen = Login(email, "clave123");
            Assert.Contains("su plan vence en 5 días, el día " + DateTime.Today.AddDays(5).ToString("yyyy-MM-dd"), screen);
            Assert.StartsWith("== Facturas ==", Do("tap Aceptar"));
            Do("menu");
            Do("select navigationDrawerList Cerrar sesión");
            // The expiry notice shows the days and the date. After it is accepted once, signing in
            // again the same day goes straight to the start page.
            Assert.StartsWith("== Facturas ==", Login(email, "clave123"));
        }

        [Fact]
        public void AboutShowsProfileAndDocuments()
        {
            SignIn();
            Do("menu");
            var screen = Do("select navigationDrawerList Acerca de");
            Assert.Contains("label: Administrador", screen);
            Assert.Contains("label: demo@fenretra.test", screen);
            // The pattern requires a number right after the "Documentos disponibles" label.
            Assert.Matches("Documentos disponibles\nlabel: \\d+", screen);
        }

        [Fact]
        public void GuidesPageAndSearch()
        {
            SignIn();
            Do("menu");
            Assert.Contains("page 1 of 2", Do("select navigationDrawerList Guías"));
            // The guides list has two pages, and the search for "recibos" narrows it to one row.
            var screen = Do("type Buscar recibos");
            Assert.Contains("ltvVideos: 1 rows", screen);
            Assert.Contains("Recibos de pago", screen);
        }

        [Fact]
        public void FewDocumentsAlertLeadsToRechargeWhichCreditsOnce()
        {
            string email = NewUser(documents: 10);
            // Adds a paid recharge of 50 documents to the 10 in the new account's plan, which
            // gives the 60 asserted below.
            Store.Add("Recarga", new JObject { ["codigo"] = "777000111", ["documentos"] = 50, ["pagado"] = true });
            Boot();
            Assert.Contains("Su plan ya no tiene documentos disponibles", Login(email, "clave123"));
            Assert.StartsWith("== Agregar recarga ==", Do("tap Aceptar"));
            Do("type Ingrese el código 123456");
            // A code with no paid recharge is refused, and using the valid code a second time is
            // refused too.
            Assert.Contains("El código no corresponde a una recarga pagada", Do("tap Activar"));
            Do("answer Aceptar");
            Do("type Ingrese el código 777000111");
            Assert.Contains("Documentos disponibles: 60", Do("tap Activar"));
            Do("answer Aceptar");
            Do("type Ingrese el código 777000111");
            Assert.Contains("El código ya fue utilizado", Do("tap Activar"));
            Do("answer Aceptar");
            Do("menu");
            // About still reads 60, so the code credited its documents only once.
            Assert.Contains("Documentos disponibles\nlabel: 60", Do("select navigationDrawerList Acerca de"));
        }

        [Fact]
        public void AlertFollowsAccountState()
        {
            string email = NewUser(days: -3);
            Boot();
            // A plan that ended three days ago shows the expired notice at sign-in.
            Assert.Contains("Su plan ha vencido.", Login(email, "clave123"));
        }

        [Fact]
        public void ServerUnreachableShowsConnectionError()
        {
            // A new temporary data folder and a server on loopback port 1 make this start with no
            // saved state and no reachable server, so sign-in shows the connection error.
            Environment.SetEnvironmentVariable("FENRETRA_DATA", Directory.CreateTempSubdirectory("fenretra").FullName);
            Environment.SetEnvironmentVariable("FENRETRA_SERVER", "http://127.0.0.1:1/");
            App = Start();
            Assert.Contains("No hay conexión a Internet", Login("demo@fenretra.test", "demo1234"));
            Assert.StartsWith("== LoginPage ==", Do("answer Aceptar"));
        }

        [Theory]
        [InlineData("Tiquetes", "ltvTickets", "Aceptado", "TIQUETE ELECTR")]
        [InlineData("Nota de crédito", "ltvDocuments", "Aceptado", "NOTA DE CR")]
        [InlineData("Proforma", "lstProformas", "Comercial La Sabana", "PROFORMA")]
        public void PrintsOnTheBluetoothPrinter(string entry, string list, string row, string heading)
        {
            SignIn();
            Do("menu");
            Do("select navigationDrawerList " + entry);
            Do("hold " + list + " " + row);
            Do("tap printerc.png");
            // Imprimir before a device is picked is refused.
            Assert.Contains("Debe seleccionar una impresora.", Do("tap Imprimir"));
            Do("answer OK");
            // The device name decides the output file, printers/Impresora.txt, read below.
            Do("pick Seleccione el dispositivo Impresora");
            Do("tap Imprimir");
            var printed = Path.Combine(Environment.GetEnvironmentVariable("FENRETRA_DATA"), "printers", "Impresora.txt");
            Assert.Contains(heading, File.ReadAllText(printed));
        }

        [Fact]
        public void ContingencyGoesWithTheInvoiceFormUntilDisabled()
        {
            SignIn();
            Do("tap add.png");
            Do("tap information.png");
            // The typed "1-23.45" must be shown back as "12345", with the dash and dot removed.
            Do("type Número del documento 1-23.45");
            Do("type Motivo Sin sistema");
            // Activar returns to the invoice form. Reopening the dialog shows the saved number,
            // and Desactivar clears it.
            Assert.StartsWith("== Crear factura ==", Do("tap Activar"));
            Assert.Contains("[Número del documento]: 12345", Do("tap information.png"));
            Do("tap Desactivar");
            Assert.Contains("[Número del documento]: \n", Do("tap information.png"));
        }
    }
}
