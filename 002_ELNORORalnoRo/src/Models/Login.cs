/*
 * Sign-in data: a card number and password, plus stats naming the app type, app version, device
 * and operating system.
 */
using System;

namespace ELNORO.RalnoRo.Models
{
    public class Login
    {
        public string CardNum { get; set; }
        public string Password { get; set; }
        public LoginStats LoginStats { get; set; }
    }

    public class LoginStats
    {
        public string AppType { get; set; }
        public string AppVersion { get; set; }
        public string Device { get; set; }
        public string OperatingSystem { get; set; }
    }
}
