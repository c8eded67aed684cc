using System;
using System.Collections.Generic;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using FreshMvvm;
using F = FENRATRA.Weather.Models.Forecast;

// The backend's forecast classes with the app's display texts. Members holding nested objects
// are retyped to the app classes, so a forecast read from JSON is built of these throughout.
namespace ELNORO.RalnoRo.Models.Forecast
{
    public class Forecast : F.Forecast
    {
        public new List<Day> Days { get; set; }
    }

    public class Day : F.Day
    {
        public new Overview AllDay { get; set; }
        public new List<Data> Forecast { get; set; }
        public string DayName => $"{Date:dddd}";
        public string DateOutput => $"{Date:dd.MM.yyyy}";
    }

    public class Data : F.Data
    {
        public new Temperature Temperature { get; set; }
        public new Precipitation Precipitation { get; set; }
        public new Wind Wind { get; set; }
        public new Dew Dew { get; set; }
        public string StatusSymbol => Symbol(WeatherSymbol);
        public string RelativeHumidityTextWoUnit => RelativeHumidity?.ToString();
        public string RelativeHumidityText => RelativeHumidity.HasValue ? $"{RelativeHumidity} %" : null;
        public string TimeOutputWoUnit => $"{Time:HH:mm}";
        public string PrognoseDay => $"{Time:dddd}";

        /// <summary>
        /// File name of the bundled status image for a weather icon, e.g. "i_bedeckt.png".
        /// </summary>
        internal static string Symbol(F.WeatherSymbol symbol) =>
            string.IsNullOrEmpty(symbol?.Icon) ? null : $"i_{symbol.Icon.Replace("ö", "oe")}.png";
    }

    public class Overview : F.Overview
    {
        public new Wind Wind { get; set; }
        public new Precipitation Precipitation { get; set; }
        public string MaxTemp => Temperature.Round(TempMax);
        public string MinTemp => Temperature.Round(TempMin);
        public string MaxTempUnit => TempMax.HasValue ? $"{MaxTemp}°" : null;
        public string MinTempUnit => TempMin.HasValue ? $"{MinTemp}°" : null;
        public string StatusText => WeatherSymbol?.Description;
        public string StatusSymbol => Data.Symbol(WeatherSymbol);
        public string SunText => Sun.HasValue ? $"{Sun:0.#} h" : null;
        public string WindSymbol => Wind?.WindSymbol;
        public string WindSpeed => Wind?.WindSpeedText;
    }

    public class Temperature : F.Temperature
    {
        public string TempText => Round(Temp);
        public string TempWoUnitText => Round(Temp);
        public string TempTextUnit => Temp.HasValue ? $"{Round(Temp)}°" : null;
        public string TempGroundWoUnitText => Round(TempGround);

        /// <summary>
        /// Whole degrees; the int keeps -0.3 from showing as "-0".
        /// </summary>
        internal static string Round(double? value) => value.HasValue ? $"{(int)Math.Round(value.Value)}" : null;
    }

    public class Precipitation : F.Precipitation
    {
        public string PoPTextWoUnit => Temperature.Round(PoP);
        public string PoPText => PoP.HasValue ? $"{PoPTextWoUnit} %" : null;
        public string AmountTextWoUnit => Amount.HasValue ? $"{Amount:0.0}" : null;
        public string AmountText => Amount.HasValue ? $"{AmountTextWoUnit} mm" : null;
    }

    /// <summary>
    /// The speeds come in km/h and are shown in the unit of the user's settings.
    /// </summary>
    public class Wind : F.Wind
    {
        public double? WindSpeedVal => Helper.GetWindSpeedVal(WindSpeed, FreshIOC.Container.Resolve<ISettings>());
        public double? GustsVal => Helper.GetWindSpeedVal(Gusts, FreshIOC.Container.Resolve<ISettings>());
        public string WindUnitText => Helper.WindUnits();
        public string WindSpeedWoUnitText => WindSpeed.HasValue ? $"{WindSpeedVal}" : null;
        public string GustsWoUnitText => Gusts.HasValue ? $"{GustsVal}" : null;
        public string WindSpeedText => WindSpeed.HasValue ? $"{WindSpeedVal} {WindUnitText}" : null;
        public string WindDirectionText => WindDirection?.Direction;
        /// <summary>
        /// Bundled arrow image for the direction, e.g. "SW.png".
        /// </summary>
        public string WindSymbol => WindDirection?.Type == null ? null : $"{WindDirection.Type}.png";
        public string SvgWindSymbol => WindDirection?.Type == null ? null : $"{WindDirection.Type}.svg";
    }

    public class Dew : F.Dew
    {
        /// <summary>
        /// The dew level in words, e.g. "leicht".
        /// </summary>
        public string DewValueLongText => DewText;
    }
}
