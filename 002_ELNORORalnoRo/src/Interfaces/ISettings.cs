/*
 * App settings contract covering login and user objects, timestamps for login checks and push
 * registration, feature flags, wind type, detail view type and seen app pages. Every member except
 * AppId has a setter.
 */
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.Models;
using System;
using System.Collections.Generic;

namespace ELNORO.RalnoRo.Interfaces
{
    public interface ISettings
    {
        ILogin Login { get; set; }
        string AppId { get; }
        string LastLangCode { get; set; }
        /// <summary>
        /// One timestamp records the last login check, and a separate one records the last check
        /// that succeeded.
        /// </summary>
        DateTime LastLoginCheck { get; set; }
        DateTime LastLoginCheckSuccess { get; set; }
        DateTime LastPushReg { get; set; }
        bool TermsAndConditions { get; set; }
        bool PushEnabled { get; set; }
        WindType WindType { get; set; }
        IUser User { get; set; }
        /// <summary>
        /// Flag with the same name as NavType.WelvaZo and IWelvaZoService.
        /// </summary>
        bool WelvaZo { get; set; }
        WeatherDetailViewType ShowType { get; set; }
        bool AppContentPages { get; set; }
        List<SeenAppPage> SeenAppPages { get; set; }
    }
}
