/*
 * Shows one day of a location's hourly forecast as SkiaSharp charts and as tables. SetData takes a
 * Forecast either from Init's dictionary or from the repository, picks the day in _selectedDay,
 * trims today's hours, and publishes Day, TableForecasts and the summary texts on the main thread.
 * Each chart pairs a label-strip command with a plot command, and the two must derive the same
 * scale. The plots share one layout of icon row, value rows, plot area and hour band, scaled by
 * display density. SetSegments builds the day tabs that DayChangeTabbedCommand feeds back into
 * SetData, and InitGraphTexts must run before dew and evaporation painting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Behaviors;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Forecast;
using FreshMvvm;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Color = Xamarin.Forms.Color;
using Layout = ELNORO.RalnoRo.Classes.Layout;

namespace ELNORO.RalnoRo.PageModels.Weather
{
    public class WeatherDetailPageModel : BasePageModel
    {
        /// <summary>
        /// Only the zero-range fallback of the temperature and wind plots uses this. There it is
        /// subtracted as plain pixels, without the density factor, from half the plot height.
        /// </summary>
        private readonly int _graphSpace = 2;
        /// <summary>
        /// A constant switch. While it is true, the temperature, rain, humidity and wind plots draw
        /// a dot of radius 3 px at every data point.
        /// </summary>
        private readonly bool _showGraphPoints = true;
        /// <summary>
        /// Layout sizes in device-independent units, which the paint handlers multiply by
        /// DeviceDisplay.MainDisplayInfo.Density. At density 2 on a 400 px tall temperature canvas,
        /// the icon row is 60 px, each value row 36 px, the hour band 60 px and the vertical margin
        /// 24 px. The plot area, topRow, is then 400 − 60 − 60 − 72 − 24 = 184 px high and runs
        /// from y 144 to 328.
        /// </summary>
        private readonly double _verticalSpace = 12d;
        private readonly double _iconHeight = 30d;
        /// <summary>
        /// _datesSpace is the gap between the bottom of the plot and the grey hour band. The band
        /// starts at Height − datesHeight + datesSpace, which is 340 + 20 = 360 px on a 400 px
        /// canvas at density 2, so it is 40 px high.
        /// </summary>
        private readonly int _datesSpace = 10;
        private readonly int _datesHeight = 30;
        private readonly double _valueRowHeight = 18d;
        /// <summary>
        /// _startSpace is the left margin of every plot; the entry slots of width valueSpace =
        /// (Width − startSpace) / count begin after it. At density 2 on a 1050 px canvas with 20
        /// entries, the margin is 50 px, the slots are 50 px, and their centres are at 75, 125, …
        /// 1025.
        /// </summary>
        private readonly int _startSpace = 25;
        /// <summary>
        /// Offsets of the "dd MMM" label where the calendar day changes: it sits to the right of
        /// the hour line and just below that line's top end.
        /// </summary>
        private readonly int _newDayLeft = 2;
        private readonly int _newDayTop = 8;

        /// <summary>
        /// Text sizes for the table painters, multiplied by density. Values use standardTextSize
        /// and the hour column uses timeTextSize. The text height used to centre each row is
        /// measured at standardTextSize.
        /// </summary>
        private readonly float standardTextSize = 14f;
        private readonly float timeTextSize = 13f;

        /// <summary>
        /// Row pitch of the tables. SetData multiplies it by TableForecasts.Count for the
        /// *TableHeight properties, and the painters multiply a row height by density for pixels.
        /// With 10 rows a table is 450 units high, and at density 2 each row is 90 px.
        /// </summary>
        private readonly double _temperatureTableRowHeight = 45d;

        private readonly double _rainTableRowHeight = 45d;

        private readonly double _windTableRowHeight = 45d;

        private readonly double _dewTableRowHeight = 45d;

        /// <summary>
        /// Dew levels 0 to 3 with their localized texts, built by InitGraphTexts. The dew label
        /// strip looks items up by Value to label grid lines, and the dew plot looks them up by
        /// Text to turn f.Dew.DewText into a bar height. Both painters dereference the list, so it
        /// has to exist before either one paints.
        /// </summary>
        private List<ValueTextItem> _dewTextList;
        /// <summary>
        /// Evaporation levels 0 to 2. The evaporation label strip looks them up by Value, and the
        /// evaporation plot looks them up by f.Evaporation.EvaporationText.
        /// </summary>
        private List<ValueTextItem> _evaporationTextList;



        /// <summary>
        /// TodayCutHourUtc starts at 15, the UTC hour SetData uses to trim today's chart. _setData
        /// starts true so that the first appearance of the view loads from the repository, unless
        /// Init has already loaded passed data and cleared the flag.
        /// </summary>
        public WeatherDetailPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) :
            base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Agrar Wetter");
            TodayCutHourUtc = 15;
            _setData = true;
        }
        
        /// <summary>
        /// Accepts a Dictionary&lt;DateTime, Forecast&gt; whose first entry gives the forecast and
        /// the requested day. Any other initData, including null, loads nothing here and leaves
        /// _setData true, so ViewIsAppearing loads the repository's forecast instead.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            var data = initData as Dictionary<DateTime, Forecast>;
            if (data != null)
            {
                // On an empty dictionary, FirstOrDefault yields a default pair whose Value is
                // null. That takes the else branch, which only sets _selectedDay to now.
                var firstEntry = data.FirstOrDefault();
                var forecast = firstEntry.Value;
                var now = DateTime.Now;
                if (forecast?.Days != null)
                {
                    _selectedDay = firstEntry.Key;
                    if (_selectedDay.Date < now.Date)
                    {
                        _selectedDay = now;
                    }

                    // SetData reads the first entry again and sets _selectedDay from its key,
                    // moving a past key to today's date. SetSegments then marks that day's tab.
                    // Clearing _setData stops the next ViewIsAppearing from replacing the passed
                    // forecast with the repository's.
                    SetData(data);
                    SetSegments();
                    _setData = false;
                }
                else
                {
                    // No tabs are built on this path. They appear once a later SetData and
                    // SetSegments pair runs, for example on the ForecastUpdate or RefreshData
                    // message.
                    _selectedDay = now;
                }
            }

            // Runs on every path through Init, including when initData is not a dictionary,
            // because the dew and evaporation painters read the lists it builds.
            InitGraphTexts();
        }

        private double _tempY;

        /// <summary>
        /// The layout position and height properties in this class share one pattern. The setter
        /// compares the double exactly and raises PropertyChanged only on a real change, so setting
        /// an equal value causes no binding update.
        /// </summary>
        public double TempY
        {
            get => _tempY;
            set
            {
                if (_tempY == value)
                {
                    return;
                }

                _tempY = value;
                RaisePropertyChanged(nameof(TempY));
            }
        }

        private double _tempHeight;

        public double TempHeight
        {
            get => _tempHeight;
            set
            {
                if (_tempHeight == value)
                {
                    return;
                }

                _tempHeight = value;
                RaisePropertyChanged(nameof(TempHeight));
            }
        }

        private double _tempHeaderY;

        public double TempHeaderY
        {
            get => _tempHeaderY;
            set
            {
                if (_tempHeaderY == value)
                {
                    return;
                }

                _tempHeaderY = value;
                RaisePropertyChanged(nameof(TempHeaderY));
            }
        }

        private double _tempHeaderHeight;

        public double TempHeaderHeight
        {
            get => _tempHeaderHeight;
            set
            {
                if (_tempHeaderHeight == value)
                {
                    return;
                }

                _tempHeaderHeight = value;
                RaisePropertyChanged(nameof(TempHeaderHeight));
            }
        }

        private ICommand _paintTemperaturUnitsCommand;

        /// <summary>
        /// Paints the fixed left label strip of the temperature chart: a background column, a
        /// degree label for every grid line, and the unit text. It must compute the same top,
        /// bottom and step as PaintTemperaturCommand so that each label lands on its grid line. The
        /// command is created on first access and cached, and its canExecute returns true.
        /// </summary>
        public ICommand PaintTemperaturUnitsCommand =>
            _paintTemperaturUnitsCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {

                var info = args.EventArgs.Info;

                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;
                // The SkiaSharp canvas works in physical pixels, so each device-independent size
                // below is multiplied by the main display's density.
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                // SKCanvas.Clear() with no colour clears to transparent, which removes the
                // previous paint before the strip is drawn again.
                canvas.Clear();
                var iconHeight = _iconHeight * density;

                var rowHeight = _valueRowHeight * density;
                var datesHeight = _datesHeight * density;
                var verticalSpace = _verticalSpace * density;
                // The axis covers both air and ground temperature, and a null reading counts as 0.
                // With air 3…17 and ground −2…12, the maximum 17 is rounded up by Math.Ceiling and
                // passed to Helper.GetModValue with 5 and Direction.Up; the result becomes the top
                // label, modValue.
                double max = Day.Forecast.Max(l => l.Temperature.Temp.GetValueOrDefault());
                double maxGround = Day.Forecast.Max(l => l.Temperature.TempGround.GetValueOrDefault());
                var modValue = Math.Max(max, maxGround);
                var roundedUpMax = Math.Ceiling(modValue);
                modValue = Helper.GetModValue((int) roundedUpMax, 5, Helper.Direction.Up);
                double min = Day.Forecast.Min(l => l.Temperature.Temp.GetValueOrDefault());
                double minGround = Day.Forecast.Min(l => l.Temperature.TempGround.GetValueOrDefault());
                var lowValue = Math.Min(min, minGround);
                // Math.Floor turns the lowest value into a whole number; for example, −2.3 becomes
                // −3.
                var lowerResult = (int) Math.Floor(lowValue);
                // A positive minimum is replaced by 0. With all temperatures between 8 and 20, the
                // bottom label is therefore 0° rather than 8°.
                if (lowerResult > 0)
                {
                    lowerResult = 0;
                }

                if (lowerResult < 0)
                {
                    lowerResult = (int) Helper.GetModValue(lowerResult, 5, Helper.Direction.Down);
                }

                // The background is as wide as the top label text plus 10·density and reaches from
                // the top edge down to the hour band. A top label 40 px wide at density 2 gives a
                // 60 px column.
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 10f * density;
                    var text = $"{modValue}°";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphValuesBackgroundColor"]));
                        paint.Style = SKPaintStyle.StrokeAndFill;
                        paint.StrokeWidth = 1f;
                        canvas.DrawRect(new SKRectI(0, 0, (int) (itemRect.Width + 10f * density),
                            (int) (info.Height - datesHeight)), paint);
                    }
                }

                // This plot height uses the same expression as PaintTemperaturCommand, so labels
                // and grid lines get the same y values.
                var topRow = info.Height - iconHeight - datesHeight - 2f * rowHeight - verticalSpace; // icon row 30 rowheight 18
                var range = modValue - lowerResult;
                var stepSize = 1;
                var stepCount = range / stepSize;
                // The number of degrees per grid step (stepSize) grows until the range needs at most
                // 5 steps. For example, a range of 25 gives 25, 12.5, 8.33, 6.25 and then 5 at
                // stepSize = 5, so there are 5 steps of 5 degrees. The labels come from modValue
                // minus stepSize * i, so this must stay in step with PaintTemperaturCommand.
                while (stepCount > 5d)
                {
                    stepSize++;
                    stepCount = range / stepSize;
                }

                // Pixel distance between two labels. With topRow 184 and 5 steps, each label sits
                // 36.8 px below the one before it.
                var space = topRow / stepCount;

                // Walks from the bottom label (i = stepCount) to the top one (i = 0). Label i sits
                // space·i below the plot top at iconHeight + 2·rowHeight + verticalSpace / 2, the
                // formula the plot uses for its grid lines.
                for (var i = stepCount; i > -1; i--)
                {
                    var lineValue = space * i + iconHeight + 2f * rowHeight + verticalSpace / 2;
                    using var textPaint = new SKPaint();
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphLegendColor"]));
                        textPaint.TextSize = 10f * density;
                        // Row i is labelled modValue - stepSize * i. With modValue 20 and stepSize 5,
                        // the labels run from 20° at the top down to -5° at i = 5.
                        var text = $"{Math.Round(modValue - stepSize * i)}°";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);

                        // The baseline is half the measured text height below the grid line, which
                        // puts the label's vertical centre on the line.
                        canvas.DrawText(text, 5f * density, (int) lineValue + itemRect.Height / 2,
                            textPaint);
                    }
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color)Application.Current.Resources["GraphLegendColor"]));
                    textPaint.TextSize = 10f * density;
                    // A null localized string falls back to "", so the measure and draw calls
                    // receive an empty string instead of null.
                    var text = Lang.GetString("°C") ?? "";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    // The unit text's vertical centre lies on the boundary between the air and
                    // ground value rows, at iconHeight + rowHeight.
                    canvas.DrawText(text, 5f * density, (int) iconHeight + (int) rowHeight + itemRect.Height / 2,
                        textPaint);
                }

            }, args => true);

        private ICommand _paintTemperaturCommand;

        /// <summary>
        /// Paints the temperature plot in this order: grey hour band with its leading icon, grid, 0
        /// °C line, then per entry the hour line, day label, weather icon, air and ground values
        /// and dot. After the loop it fills the ground area, strokes the air curve and adds the
        /// past-hours shading. All of it goes onto one canvas, so later items cover earlier ones.
        /// </summary>
        public ICommand PaintTemperaturCommand =>
            _paintTemperaturCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {
                var info = args.EventArgs.Info;
                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                canvas.Clear();
                var iconHeight = _iconHeight * density;
                var rowHeight = _valueRowHeight * density;
                var datesHeight = _datesHeight * density;
                var datesSpace = _datesSpace * density;
                var verticalSpace = _verticalSpace * density;
                var startSpace = _startSpace * density;
                var newDayLeft = _newDayLeft * density;
                var newDayTop = _newDayTop * density;
                var topRow = info.Height - iconHeight - datesHeight - 2f * rowHeight - verticalSpace; // icon row 30 rowheight 18
                // points is the number of hourly entries in Day.Forecast. The width after
                // startSpace is split evenly, so each entry owns a slot valueSpace wide and is
                // drawn at the slot's centre.
                var points = Day.Forecast.Count;

                var valueSpace = (info.Width - startSpace) / points;
                // The grey band behind the hour labels spans the full width, from Height −
                // datesHeight + datesSpace down to the bottom edge.
                using (var p = new SKPaint())
                {
                    p.IsAntialias = true;
                    p.Color = SKColor.Parse(Extensions.ToHexString((Color)Application.Current.Resources["SeparatorColor"]));
                    p.Style = SKPaintStyle.StrokeAndFill;
                    p.StrokeWidth = 1f;
                    canvas.DrawRect(new SKRectI(0, (int) (info.Height - datesHeight + datesSpace), info.Width,
                        info.Height), p);
                }

                // The icon comes from an embedded resource whose path contains the current theme's
                // enum name. When Helper.GetStreamForEmbeddedResource yields null, nothing is
                // drawn.
                using (var stream = Helper.GetStreamForEmbeddedResource(
                    $"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.GraphIcons.icon_uhr.svg"))
                {
                    if (stream != null)
                    {
                        var svg = new SKSvg(new SKSize(12 * density, 12 * density));
                        svg.Load(stream);
                        var uhrLeft = 5f * density;
                        // iconHeight + 2·rowHeight + topRow + verticalSpace equals Height −
                        // datesHeight, so the icon's top is the band's centre minus half the icon
                        // height. On a 400 px canvas at density 2 the band spans 360…400 and its
                        // centre is 380.
                        var uhrTop = (float) ((datesHeight - datesSpace) / 2f - svg.Picture.CullRect.Height / 2 + iconHeight +
                                     2f * rowHeight + topRow + verticalSpace + datesSpace);
                        canvas.DrawPicture(svg.Picture, uhrLeft, uhrTop);
                    }
                }


                // topLine collects the air temperature curve and bottomLine the outline of the
                // filled ground area. Both are drawn only after the loop, so they lie over the
                // per-entry drawing.
                var topLine = new SKPath();
                var bottomLine = new SKPath();
                // These bounds repeat the steps of PaintTemperaturUnitsCommand. Changing one
                // without the other shifts the curve against the labels.
                double max = Day.Forecast.Max(l => l.Temperature.Temp.GetValueOrDefault());
                double maxGround = Day.Forecast.Max(l => l.Temperature.TempGround.GetValueOrDefault());
                var modValue = Math.Max(max, maxGround);
                var roundedUpMax = Math.Ceiling(modValue);
                modValue = Helper.GetModValue((int) roundedUpMax, 5, Helper.Direction.Up);
                double min = Day.Forecast.Min(l => l.Temperature.Temp.GetValueOrDefault());
                double minGround = Day.Forecast.Min(l => l.Temperature.TempGround.GetValueOrDefault());
                var lowValue = Math.Min(min, minGround);
                var lowerResult = (int) Math.Floor(lowValue);
                if (lowerResult > 0)
                {
                    lowerResult = 0;
                }

                if (lowerResult < 0)
                {
                    lowerResult = (int) Helper.GetModValue(lowerResult, 5, Helper.Direction.Down);
                }

                var range = modValue - lowerResult;
                var stepSize = 1;
                // This is the same step search as in PaintTemperaturUnitsCommand, but stepCount
                // is an int here, so a range that is not a multiple of stepSize is truncated. The
                // grid lines then match the unit labels only when range / stepSize is a whole number.
                var stepCount = (int) (range / stepSize);
                while (stepCount > 5)
                {
                    stepSize++;
                    stepCount = (int) (range / stepSize);
                }

                var space = topRow / stepCount;

                // All grid lines go into one path, which is stroked with a single DrawPath call.
                var gridLines = new SKPath();
                for (var i = stepCount; i > -1; i--)
                {
                    var lineValue = space * i + iconHeight + 2 * rowHeight + verticalSpace / 2f;
                    gridLines.MoveTo(0, (int) lineValue);
                    gridLines.LineTo(info.Width, (int) lineValue);
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["SeparatorColor"]));
                    paint.StrokeWidth = 2f;
                    canvas.DrawPath(gridLines, paint);
                }

                var zeroLine = new SKPath();
                // The 0 °C line uses the same mapping as the data points. With lowerResult −5,
                // range 25 and topRow 184, it lies 184 − 184 / 25 · 5 = 147.2 px into the plot,
                // which gives y = 291 after adding the plot top 144 and rounding.
                var zeroLineValue = (int) Math.Round(topRow -
                                                     topRow / range * (0 - lowerResult) +
                                                     iconHeight + 2f * rowHeight +
                                                     verticalSpace / 2f);
                zeroLine.MoveTo(0, zeroLineValue);
                zeroLine.LineTo(info.Width, zeroLineValue);
                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    // A fixed colour literal rather than a theme resource, so this line keeps the
                    // same colour in every theme.
                    paint.Color = SKColor.Parse("#66000000");
                    paint.StrokeWidth = 2f;
                    canvas.DrawPath(zeroLine, paint);
                }

                var lastPosition = 0f;
                // counter is the 1-based slot number of the current entry, and lastDay is the day
                // of month of the previous entry. lastPosition keeps the x of the latest slot for
                // closing the ground area.
                var counter = 1;
                var lastDay = -1;

                // The ground-temperature area starts on the zero line below the first point. The
                // LineTo after the loop closes it back to the zero line below the last point, so the
                // filled shape lies between 0 °C and the ground curve.
                bottomLine.MoveTo(valueSpace * counter - valueSpace / 2 + startSpace, zeroLineValue);
                foreach (var f in Day.Forecast)
                {
                    // Seeding lastDay from the first entry means the first column never gets a
                    // date label. A label appears only where the day of month changes later in the
                    // list.
                    if (counter == 1)
                    {
                        lastDay = f.Time.Day;
                    }

                    // The air temperature is rounded to a whole degree and mapped linearly. At 10
                    // °C with lowerResult −5, range 25 and topRow 184, y = 184 − 7.36 · 15 + 144 =
                    // 217.6, which is stored as 218.
                    var value = (int) Math.Round(topRow -
                                                 topRow / range * (Math.Round(f.Temperature.Temp.GetValueOrDefault()) -
                                                                   lowerResult) +
                                                 iconHeight + 2f * rowHeight +
                                                 verticalSpace / 2f);
                    // Centre of slot counter, computed as valueSpace · counter − valueSpace / 2 +
                    // startSpace. With valueSpace and startSpace both 50, the first slot is at 75
                    // px and the second at 125 px.
                    var line = valueSpace * counter - valueSpace / 2 + startSpace;
                    var vertical = new SKPath();
                    // The hour line runs from the top of the hour band up to iconHeight +
                    // 2·rowHeight, crossing the verticalSpace / 2 margin above the plot.
                    vertical.MoveTo(line, info.Height - datesHeight);
                    vertical.LineTo(line, (float) (iconHeight + 2f * rowHeight));

                    var lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["SeparatorColor"]));
                    // Only the day of month is compared. A list that crosses midnight gets a
                    // GraphMainColor line and a "dd MMM" label at the first entry of the new day.
                    if (f.Time.Day != lastDay)
                    {
                        lastDay = f.Time.Day;
                        lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        using (var textPaint = new SKPaint())
                        {
                            textPaint.IsAntialias = true;
                            textPaint.Style = SKPaintStyle.Fill;
                            textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphMainColor"]));
                            textPaint.TextSize = 13f * density;
                            textPaint.TextAlign = SKTextAlign.Left;
                            var text = $"{f.Time:dd MMM}";
                            var itemRect = new SKRect();
                            textPaint.MeasureText(text, ref itemRect);
                            canvas.DrawText(text, line + newDayLeft * density,
                                (float) (iconHeight + 2f * rowHeight + newDayTop * density), textPaint);
                        }
                    }

                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Style = SKPaintStyle.Stroke;
                        paint.Color = lineColor;
                        paint.StrokeWidth = 2f;
                        canvas.DrawPath(vertical, paint);
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphLegendColor"]));
                        textPaint.TextSize = 14f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        // The hour of the entry's Time is shown followed by a fixed ":00". The
                        // label's centre is placed at the band's centre, 380 px in the 400 px
                        // example.
                        var text = $"{f.Time:HH}:00";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line,
                            info.Height - (datesHeight - datesSpace) + (datesHeight - datesSpace) / 2 +
                            itemRect.Height / 2, textPaint);
                    }

                    // Entries without a weather icon name get no icon. Before the name goes into
                    // the resource path, "ö" is replaced by "oe", and a null stream is skipped.
                    if (!string.IsNullOrEmpty(f.WeatherSymbol?.Icon))
                    {
                        using (var stream =
                            Helper.GetStreamForEmbeddedResource(
                                $"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.WeatherIcons.{f.WeatherSymbol.Icon.Replace(@"ö", "oe")}.svg"))
                        {
                            if (stream != null)
                            {
                                var svg = new SKSvg(new SKSize(28 * density, 28 * density));
                                svg.Load(stream);
                                var iconLeft = line - svg.Picture.CullRect.Width / 2f;
                                // The icon is centred horizontally on the slot line and vertically
                                // in the icon row, which spans 0 to iconHeight.
                                var iconTop = (float) (iconHeight / 2 - svg.Picture.CullRect.Height / 2);
                                canvas.DrawPicture(svg.Picture, iconLeft, iconTop);
                            }
                        }
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        // The air value is centred in the first value row. The ground value below
                        // is centred in the second row in GraphTemperatureGroundColor.
                        var text = $"{f.Temperature.TempWoUnitText}°";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line, (float) iconHeight + (float) rowHeight / 2 + itemRect.Height / 2,
                            textPaint);
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;

                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphTemperatureGroundColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        var text = $"{f.Temperature.TempGroundWoUnitText}°";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line,
                            (float) iconHeight + (float) rowHeight + (float) rowHeight / 2 + itemRect.Height / 2, textPaint);
                    }

                    // The first point starts the curve with MoveTo at the first slot's centre,
                    // valueSpace / 2 + startSpace truncated to int; later points extend it with
                    // LineTo.
                    if (counter == 1)
                    {
                        topLine.MoveTo((int) (valueSpace / 2 + startSpace), value);
                    }
                    else
                    {
                        topLine.LineTo(line, value);
                    }

                    if (_showGraphPoints)
                    {
                        using (var paint = new SKPaint())
                        {
                            paint.IsAntialias = true;
                            paint.Style = SKPaintStyle.StrokeAndFill;
                            paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphMainColor"]));
                            paint.StrokeWidth = 3f;
                            // The dot radius of 3 is in pixels and is not scaled by density.
                            canvas.DrawCircle(line, value, 3f, paint);
                        }
                    }

                    int lowerTempValue;
                    // range is truncated to int for this test, so any range below 1 also takes the
                    // fallback. The fallback puts the ground point at (int)topRow / 2 −
                    // _graphSpace, which is y = 90 when topRow is 184.
                    if ((int) range != 0)
                    {
                        lowerTempValue = (int) Math.Round(topRow -
                                                          topRow / range *
                                                          (Math.Round(f.Temperature.TempGround.GetValueOrDefault()) -
                                                           lowerResult) +
                                                          iconHeight + 2f * rowHeight +
                                                          verticalSpace / 2f);
                    }
                    else
                    {
                        lowerTempValue = (int) topRow / 2 - _graphSpace;
                    }


                    lastPosition = valueSpace * counter - valueSpace / 2 + startSpace;
                    // Each ground point extends bottomLine, which began on the 0 °C line under the
                    // first slot.
                    bottomLine.LineTo(lastPosition, lowerTempValue);
                    counter++;
                }

                bottomLine.LineTo(lastPosition, zeroLineValue);
                // The ground area is filled before the air curve is stroked, so the curve stays
                // visible above the area. The fill colour is GraphTemperatureGroundColor passed
                // through Layout.AddAlphaChannel with 40.
                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Fill;
                    paint.Color = SKColor.Parse(
                        Layout.AddAlphaChannel(
                            Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphTemperatureGroundColor"]),
                            40));
                    paint.StrokeWidth = 2f;
                    paint.StrokeCap = SKStrokeCap.Butt;
                    canvas.DrawPath(bottomLine, paint);
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphMainColor"]));
                    paint.StrokeWidth = 2f;
                    paint.StrokeCap = SKStrokeCap.Butt;
                    canvas.DrawPath(topLine, paint);
                }

                // Drawn last, so the shading covers everything in the past hour slots. The marker
                // bar starts at iconHeight + 2·rowHeight + verticalSpace / 2, the top of the plot.
                DrawPastShading(canvas, info, startSpace, valueSpace, datesHeight,
                    iconHeight + 2f * rowHeight + verticalSpace / 2f);

            }, args => true);

        private double _rainY;

        public double RainY
        {
            get => _rainY;
            set
            {
                if (_rainY == value)
                {
                    return;
                }

                _rainY = value;
                RaisePropertyChanged(nameof(RainY));
            }
        }

        private double _rainHeight;

        public double RainHeight
        {
            get => _rainHeight;
            set
            {
                if (_rainHeight == value)
                {
                    return;
                }

                _rainHeight = value;
                RaisePropertyChanged(nameof(RainHeight));
            }
        }

        private double _rainHeaderY;

        public double RainHeaderY
        {
            get => _rainHeaderY;
            set
            {
                if (_rainHeaderY == value)
                {
                    return;
                }

                _rainHeaderY = value;
                RaisePropertyChanged(nameof(RainHeaderY));
            }
        }

        private double _rainHeaderHeight;

        public double RainHeaderHeight
        {
            get => _rainHeaderHeight;
            set
            {
                if (_rainHeaderHeight == value)
                {
                    return;
                }

                _rainHeaderHeight = value;
                RaisePropertyChanged(nameof(RainHeaderHeight));
            }
        }

        private ICommand _paintRainUnitsCommand;

        /// <summary>
        /// Paints the left label strip of the rain chart. The axis is fixed at 0 to 100 percent, so
        /// the labels never depend on Day and there is no icon row.
        /// </summary>
        public ICommand PaintRainUnitsCommand =>
            _paintRainUnitsCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {

                var info = args.EventArgs.Info;

                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                canvas.Clear();
                var iconHeight = 0;
                var rowHeight = _valueRowHeight * density;
                var verticalSpace = _verticalSpace * density;
                const int upper = 100;
                const int lower = 0;
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 10f * density;
                    var text = $"{upper}%";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphValuesBackgroundColor"]));
                        paint.Style = SKPaintStyle.StrokeAndFill;
                        paint.StrokeWidth = 1f;
                        canvas.DrawRect(new SKRectI(0, 0, (int) (itemRect.Width + 10f * density),
                            (int) (info.Height - _datesHeight * density)), paint);
                    }
                }

                // With iconHeight 0, the plot height is Height − datesHeight − 2·rowHeight −
                // verticalSpace. On a 360 px canvas at density 2 that is 360 − 60 − 72 − 24 = 204
                // px.
                var topRow = info.Height - iconHeight - _datesHeight * density -
                             2f * rowHeight - verticalSpace; // icon row 30 rowheight 18
                var range = upper - lower;
                // range / 20 is 5, so six labels are drawn, from 100% at the top (i = 0) down to
                // 0% at the bottom (i = 5). On a 204 px plot they are 40.8 px apart.
                var stepCount = range / 20;
                var space = topRow / stepCount;
                for (var i = stepCount; i > -1; i--)
                {
                    var lineValue = space * i + iconHeight + 2f * rowHeight + verticalSpace / 2;
                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphLegendColor"]));
                        textPaint.TextSize = 10f * density;
                        var text = $"{upper - 20 * i}%";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, 10, (int) lineValue + itemRect.Height / 2,
                            textPaint);
                    }
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 10f * density;
                    // The "%" unit is centred in the first value row, where the plot prints PoP
                    // values. The "mm" unit, in the rain colour, is centred in the second row,
                    // where the amounts appear.
                    var text = Lang.GetString("%") ?? "";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    canvas.DrawText(text, 5f * density, iconHeight + (int) rowHeight / 2 + itemRect.Height / 2,
                        textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphRainColor"]));
                    textPaint.TextSize = 10f * density;
                    var text = Lang.GetString("mm") ?? "";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    canvas.DrawText(text, 5f * density, iconHeight + (int) rowHeight + (int) rowHeight / 2 +
                        itemRect.Height / 2, textPaint);
                }

            }, args => true);

        private ICommand _paintRainCommand;

        /// <summary>
        /// Paints the rain plot: hour band and grid, then per entry a bar for the precipitation
        /// amount on its own scale and a dot for PoP on the fixed 0–100 scale shared with
        /// PaintRainUnitsCommand. After the loop it strokes the PoP line and adds the past-hours
        /// shading.
        /// </summary>
        public ICommand PaintRainCommand => _paintRainCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
        {
            var info = args.EventArgs.Info;
            var surface = args.EventArgs.Surface;
            var canvas = surface.Canvas;
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var density = (float) displayInfo.Density;
            canvas.Clear();
            // With no icon row, the two value rows start at the top edge of the canvas.
            var iconHeight = 0;
            var rowHeight = _valueRowHeight * density;
            var datesHeight = _datesHeight * density;
            var datesSpace = _datesSpace * density;
            var verticalSpace = _verticalSpace * density;
            var startSpace = _startSpace * density;
            var newDayLeft = _newDayLeft * density;
            var newDayTop = _newDayTop * density;
            var topRow = info.Height - iconHeight - datesHeight - 2f * rowHeight -
                         verticalSpace; // icon row 30 rowheight 18
            var points = Day.Forecast.Count;
            var valueSpace = (info.Width - startSpace) / points;
            using (var p = new SKPaint())
            {
                p.IsAntialias = true;
                p.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["SeparatorColor"]));
                p.Style = SKPaintStyle.StrokeAndFill;
                p.StrokeWidth = 1f;
                canvas.DrawRect(new SKRectI(0, (int) (info.Height - datesHeight + datesSpace), info.Width,
                    info.Height), p);
            }

            using (var stream = Helper.GetStreamForEmbeddedResource(
                $"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.GraphIcons.icon_uhr.svg"))
            {
                if (stream != null)
                {
                    var svg = new SKSvg(new SKSize(12 * density, 12 * density));
                    svg.Load(stream);
                    var uhrLeft = 5f * density;
                    var uhrTop = (float) ((datesHeight - datesSpace) / 2f - svg.Picture.CullRect.Height / 2 + iconHeight +
                                 2f * rowHeight + topRow + verticalSpace + datesSpace);
                    canvas.DrawPicture(svg.Picture, uhrLeft, uhrTop);
                }
            }

            var topLine = new SKPath();
            const int upper = 100;
            const int lower = 0;
            var range = upper - lower;
            // Max and Min over nullable amounts skip nulls, and GetValueOrDefault turns an
            // all-null result into 0. The maximum is rounded up and the minimum down to whole
            // millimetres.
            var maxAmount = (int) Math.Ceiling(Day.Forecast.Max(l => l.Precipitation.Amount).GetValueOrDefault());
            var lowerAmount = (int) Math.Floor(Day.Forecast.Min(l => l.Precipitation.Amount).GetValueOrDefault());
            // Math.Max raises the amount fed to GetModValue to at least 10. A day with at most 3.2
            // mm is therefore scaled against the result for 10 rather than for 4.
            var upperAmount = (int) Helper.GetModValue(Math.Max(maxAmount, 10), 2, Helper.Direction.Up);
            // Math.Min with 0 keeps the bottom of the amount scale at or below 0.
            lowerAmount = Math.Min(lowerAmount, 0);
            var amountRange = upperAmount - lowerAmount;
            // Pixels per percentage point, topRow / 100, which is 2.04 px in the 204 px example.
            var directValueToPixel = topRow / range;
            var stepSize = 1;
            var stepCount = range / stepSize;
            // With a fixed range of 100 and integer division, stepSize rises until 100 / stepSize is at
            // most 5. This happens at stepSize = 20, which gives 5 grid steps of 20 %, matching the
            // labels in PaintRainUnitsCommand.
            while (stepCount > 5)
            {
                stepSize++;
                stepCount = range / stepSize;
            }

            var space = topRow / stepCount;
            var gridLines = new SKPath();
            for (var i = stepCount; i > -1; i--)
            {
                var lineValue = space * i + iconHeight + 2f * rowHeight + verticalSpace / 2f;
                gridLines.MoveTo(0, (int) lineValue);
                gridLines.LineTo(info.Width, (int) lineValue);
            }

            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Style = SKPaintStyle.Stroke;
                paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["SeparatorColor"]));
                paint.StrokeWidth = 2f;
                canvas.DrawPath(gridLines, paint);
            }

            var counter = 1;
            var lastDay = -1;
            foreach (var f in Day.Forecast)
            {
                if (counter == 1)
                {
                    lastDay = f.Time.Day;
                }

                // PoP is mapped on the percent scale after subtracting lowerAmount, which is 0
                // whenever no amount is negative. PoP 40 gives 204 − 2.04 · 40 = 122.4; adding the
                // plot top 2·36 + 12 = 84 gives y = 206.
                var value = (int) Math.Round(topRow - directValueToPixel * (f.Precipitation.PoP.GetValueOrDefault() - lowerAmount) + iconHeight +
                                       2f * rowHeight + verticalSpace / 2f);
                var line = valueSpace * counter - valueSpace / 2 + startSpace;
                var vertical = new SKPath();
                vertical.MoveTo(line, info.Height - datesHeight);
                vertical.LineTo(line, (float) (iconHeight + 2f * rowHeight));

                var lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["SeparatorColor"]));
                if (f.Time.Day != lastDay)
                {
                    lastDay = f.Time.Day;
                    lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphMainColor"]));
                    using var textPaint = new SKPaint();
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphMainColor"]));
                    textPaint.TextSize = 13f * density;
                    textPaint.TextAlign = SKTextAlign.Left;
                    var text = $"{f.Time:dd MMM}";
                    var itemRect = new SKRect();
                    textPaint.MeasureText(text, ref itemRect);

                    canvas.DrawText(text, line + newDayLeft * density,
                        (float) (iconHeight + 2f * rowHeight + newDayTop * density), textPaint);
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = lineColor;
                    paint.StrokeWidth = 2f;
                    canvas.DrawPath(vertical, paint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 14f * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = $"{f.Time:HH}:00";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    canvas.DrawText(text, line,
                        info.Height - (datesHeight - datesSpace) + (datesHeight - datesSpace) / 2 +
                        itemRect.Height / 2,
                        textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphMainColor"]));
                    textPaint.TextSize = 13f * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    // The first row shows PoP with "%". The second row shows the amount in the
                    // rain colour, and a null amount text is drawn as "".
                    var text = $"{f.Precipitation.PoPTextWoUnit}%";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    canvas.DrawText(text, line, iconHeight + (float) rowHeight / 2 + itemRect.Height / 2,
                        textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphRainColor"]));
                    textPaint.TextSize = 13f * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = f.Precipitation.AmountTextWoUnit ?? "";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    canvas.DrawText(text, line,
                        iconHeight + (float) rowHeight + (float) rowHeight / 2 + itemRect.Height / 2,
                        textPaint);
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Color =
                        SKColor.Parse(Layout.AddAlphaChannel(
                            Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphRainColor"]), 80));
                    paint.Style = SKPaintStyle.StrokeAndFill;
                    paint.StrokeWidth = 1f;

                    // Bar height is the amount times topRow / amountRange, with a minimum of 5 px.
                    // With amountRange 10 on the 204 px plot, 2.5 mm gives 51 px, while 0 mm or a
                    // null amount gives 5 px. A zero amountRange gives every bar 5 px.
                    int rectHeight;
                    if (amountRange != 0)
                    {
                        double directValToPixel = topRow / amountRange;
                        var result = directValToPixel * f.Precipitation.Amount;
                        rectHeight = (int) Math.Max(Math.Round(result.GetValueOrDefault()), 5d);
                    }
                    else
                    {
                        rectHeight = 5;
                    }

                    // The bar is half a slot wide and centred on the slot line. Its bottom is
                    // Height − verticalSpace / 2 − datesHeight, the bottom of the plot, and it
                    // grows upward.
                    var width = valueSpace / 2f;
                    var left = counter * valueSpace - valueSpace / 2 - width / 2f + startSpace;
                    var top = (int) (info.Height - rectHeight - verticalSpace / 2d - datesHeight);
                    var right = left + width;
                    var bottom = (int) (info.Height - verticalSpace / 2d - datesHeight);
                    var itemRect = new SKRectI((int) left, top, (int) right, bottom);
                    canvas.DrawRect(itemRect, paint);
                }

                // The PoP line is built like the temperature curve, with MoveTo at the first slot
                // centre and LineTo for the rest. It is stroked after the loop, so it lies over
                // the bars.
                if (counter == 1)
                {
                    topLine.MoveTo(valueSpace / 2 + startSpace, value);
                }
                else
                {
                    topLine.LineTo(line, value);
                }

                if (_showGraphPoints)
                {
                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Style = SKPaintStyle.StrokeAndFill;
                        paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        paint.StrokeWidth = 3f;
                        canvas.DrawCircle(line, value, 3f, paint);
                    }
                }

                counter++;
            }

            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Style = SKPaintStyle.Stroke;
                paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["GraphMainColor"]));
                paint.StrokeWidth = 2f;
                paint.StrokeCap = SKStrokeCap.Butt;
                canvas.DrawPath(topLine, paint);
            }

            // The marker bar starts at 2·rowHeight + verticalSpace / 2, which is the plot top when
            // there is no icon row.
            DrawPastShading(canvas, info, startSpace, valueSpace, datesHeight, 2f * rowHeight + verticalSpace / 2f);
        }, args => true);

        private double _humidityY;

        public double HumidityY
        {
            get => _humidityY;
            set
            {
                if (_humidityY == value)
                {
                    return;
                }

                _humidityY = value;
                RaisePropertyChanged(nameof(HumidityY));
            }
        }

        private double _humidityHeight;

        public double HumidityHeight
        {
            get => _humidityHeight;
            set
            {
                if (_humidityHeight == value)
                {
                    return;
                }

                _humidityHeight = value;
                RaisePropertyChanged(nameof(HumidityHeight));
            }
        }

        private double _humidityHeaderY;

        public double HumidityHeaderY
        {
            get => _humidityHeaderY;
            set
            {
                if (_humidityHeaderY == value)
                {
                    return;
                }

                _humidityHeaderY = value;
                RaisePropertyChanged(nameof(HumidityHeaderY));
            }
        }

        private double _humidityHeaderHeight;

        public double HumidityHeaderHeight
        {
            get => _humidityHeaderHeight;
            set
            {
                if (_humidityHeaderHeight == value)
                {
                    return;
                }

                _humidityHeaderHeight = value;
                RaisePropertyChanged(nameof(HumidityHeaderHeight));
            }
        }

        private ICommand _paintHumidityUnitsCommand;

        /// <summary>
        /// Paints the humidity label strip: labels from 100 down to 0 in steps of 20, without a
        /// unit sign, on the same halved value-row layout as PaintHumidityCommand.
        /// </summary>
        public ICommand PaintHumidityUnitsCommand =>
            _paintHumidityUnitsCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {

                var info = args.EventArgs.Info;

                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;

                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                canvas.Clear();
                var iconHeight = 0;
                // Humidity uses half the usual value-row height, so at density 2 a row is 18 px
                // instead of 36 px and the plot gets taller.
                var rowHeight = _valueRowHeight / 2 * density;
                var datesHeight = _datesHeight * density;
                var verticalSpace = _verticalSpace * density;
                const int upper = 100;
                const int lower = 0;
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphLegendColor"]));
                    textPaint.TextSize = 10f * density;
                    // The strip width is measured from "100", the widest label.
                    var text = $"{upper}";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphValuesBackgroundColor"]));
                        paint.Style = SKPaintStyle.StrokeAndFill;
                        paint.StrokeWidth = 1f;
                        canvas.DrawRect(new SKRectI(0, 0, (int) (itemRect.Width + 10f * density),
                            (int) (info.Height - _datesHeight * density)), paint);
                    }
                }

                var topRow = info.Height - iconHeight - datesHeight - 2f * rowHeight -
                             verticalSpace; // icon row 30 rowheight 18
                var range = upper - lower;
                var stepCount = range / 20;
                var space = topRow / stepCount;
                for (var i = stepCount; i > -1; i--)
                {
                    var lineValue = space * i + iconHeight + 2f * rowHeight + verticalSpace / 2;
                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphLegendColor"]));
                        textPaint.TextSize = 10f * density;
                        var text = $"{upper - 20 * i}";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, 10, (int) lineValue + itemRect.Height / 2,
                            textPaint);
                    }
                }

            }, args => true);

        private ICommand _paintHumidityCommand;

        /// <summary>
        /// Paints the humidity plot: hour band, five grid steps of 20 percentage points, per-hour
        /// lines and labels, and the humidity text row, then the humidity line and dots in
        /// GraphRainColor, and finally the past-hours shading.
        /// </summary>
        public ICommand PaintHumidityCommand =>
            _paintHumidityCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {
                var info = args.EventArgs.Info;
                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;
                canvas.Clear();
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                canvas.Clear();
                var iconHeight = 0;
                var rowHeight = _valueRowHeight / 2 * density;
                var datesHeight = _datesHeight * density;
                var datesSpace = _datesSpace * density;
                var verticalSpace = _verticalSpace * density;
                var startSpace = _startSpace * density;
                var newDayLeft = _newDayLeft * density;
                var newDayTop = _newDayTop * density;
                // On a 360 px canvas at density 2 with the halved 18 px row, topRow = 360 − 60 −
                // 36 − 24 = 240 px. The plot starts at 2·18 + 12 = 48 px.
                var topRow = info.Height - iconHeight - datesHeight - 2f * rowHeight -
                             verticalSpace; // icon row 30 rowheight 18
                var points = Day.Forecast.Count;
                var valueSpace = (info.Width - startSpace) / points;
                using (var p = new SKPaint())
                {
                    p.IsAntialias = true;
                    p.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["SeparatorColor"]));
                    p.Style = SKPaintStyle.StrokeAndFill;
                    p.StrokeWidth = 1f;
                    canvas.DrawRect(new SKRectI(0, (int) (info.Height - datesHeight + datesSpace), info.Width,
                        info.Height), p);
                }

                using (var stream = Helper.GetStreamForEmbeddedResource(
                    $"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.GraphIcons.icon_uhr.svg"))
                {
                    if (stream != null)
                    {
                        var svg = new SKSvg(new SKSize(12 * density, 12 * density));
                        svg.Load(stream);
                        var uhrLeft = 5f * density;
                        var uhrTop = (float) ((datesHeight - datesSpace) / 2f - svg.Picture.CullRect.Height / 2 + iconHeight +
                                     2f * rowHeight + topRow + verticalSpace + datesSpace);
                        canvas.DrawPicture(svg.Picture, uhrLeft, uhrTop);
                    }
                }

                var topLine = new SKPath();
                const int upper = 100;
                const int lower = 0;
                var range = upper - lower;
                // The grid uses the fixed divisor 20, giving five steps that are 48 px apart on
                // the 240 px example.
                double space = topRow;
                var stepCount = range / 20;
                var stepSpace = space / stepCount;
                var gridLines = new SKPath();
                for (var i = stepCount; i > -1; i--)
                {
                    var lineValues = stepSpace * i + iconHeight + 2f * rowHeight + verticalSpace / 2f;
                    gridLines.MoveTo(0, (int) lineValues);
                    gridLines.LineTo(info.Width, (int) lineValues);
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["SeparatorColor"]));
                    paint.StrokeWidth = 2f;
                    canvas.DrawPath(gridLines, paint);
                }

                var counter = 1;
                var lastDay = -1;
                foreach (var f in Day.Forecast)
                {
                    if (counter == 1)
                    {
                        lastDay = f.Time.Day;
                    }

                    // Relative humidity is rounded and mapped on 0…100. In that example, 65 %
                    // gives 240 − 2.4 · 65 = 84, plus 48, so y = 132.
                    var value = (int) Math.Round(
                        topRow - space / range * (Math.Round((double) f.RelativeHumidity.GetValueOrDefault()) - lower) +
                        iconHeight + 2f * rowHeight + verticalSpace / 2f);
                    var line = valueSpace * counter - valueSpace / 2 + startSpace;
                    var vertical = new SKPath();
                    vertical.MoveTo(line, info.Height - datesHeight);
                    vertical.LineTo(line, (float) (iconHeight + 2f * rowHeight));

                    var lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["SeparatorColor"]));
                    if (f.Time.Day != lastDay)
                    {
                        lastDay = f.Time.Day;
                        lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphMainColor"]));
                        using var textPaint = new SKPaint();
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Left;
                        var text = $"{f.Time:dd MMM}";
                        var itemRect = new SKRect();
                        textPaint.MeasureText(text, ref itemRect);

                        canvas.DrawText(text, line + newDayLeft * density,
                            (float) (iconHeight + 2f * rowHeight + newDayTop * density), textPaint);
                    }

                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Style = SKPaintStyle.Stroke;
                        paint.Color = lineColor;
                        paint.StrokeWidth = 2f;
                        canvas.DrawPath(vertical, paint);
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphLegendColor"]));
                        textPaint.TextSize = 14f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        var text = $"{f.Time:HH}:00";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line,
                            info.Height - (datesHeight - datesSpace) + (datesHeight - datesSpace) / 2 +
                            itemRect.Height / 2, textPaint);
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphRainColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        // The humidity text is centred in the single value row at rowHeight / 2.
                        var text = $"{f.RelativeHumidityTextWoUnit}%";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line, iconHeight + (float) rowHeight / 2 + itemRect.Height / 2,
                            textPaint);
                    }

                    if (counter == 1)
                    {
                        topLine.MoveTo(valueSpace / 2 + startSpace, value);
                    }
                    else
                    {
                        topLine.LineTo(line, value);
                    }

                    if (_showGraphPoints)
                    {
                        using (var paint = new SKPaint())
                        {
                            paint.IsAntialias = true;
                            paint.Style = SKPaintStyle.StrokeAndFill;
                            paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphRainColor"]));
                            paint.StrokeWidth = 3f;
                            canvas.DrawCircle(line, value, 3f, paint);
                        }
                    }

                    counter++;
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphRainColor"]));
                    paint.StrokeWidth = 2f;
                    paint.StrokeCap = SKStrokeCap.Butt;
                    canvas.DrawPath(topLine, paint);
                }

                DrawPastShading(canvas, info, startSpace, valueSpace, datesHeight,
                    rowHeight + verticalSpace / 2f);
            }, args => true);

        private double _windY;

        public double WindY
        {
            get => _windY;
            set
            {
                if (_windY == value)
                {
                    return;
                }

                _windY = value;
                RaisePropertyChanged(nameof(WindY));
            }
        }

        private double _windHeight;

        public double WindHeight
        {
            get => _windHeight;
            set
            {
                if (_windHeight == value)
                {
                    return;
                }

                _windHeight = value;
                RaisePropertyChanged(nameof(WindHeight));
            }
        }

        private double _windHeaderY;

        public double WindHeaderY
        {
            get => _windHeaderY;
            set
            {
                if (_windHeaderY == value)
                {
                    return;
                }

                _windHeaderY = value;
                RaisePropertyChanged(nameof(WindHeaderY));
            }
        }

        private double _windHeaderHeight;

        public double WindHeaderHeight
        {
            get => _windHeaderHeight;
            set
            {
                if (_windHeaderHeight == value)
                {
                    return;
                }

                _windHeaderHeight = value;
                RaisePropertyChanged(nameof(WindHeaderHeight));
            }
        }

        /// <summary>
        /// The highest gust of the shown day, with one decimal and the unit from Helper.WindUnits;
        /// for example, 12.34 becomes "12.3" plus the unit. A null gust value counts as 0, and Day
        /// must be set before this property is read.
        /// </summary>
        public string Gusts => $"{Day.Forecast.Max(l => l.Wind.GustsVal.GetValueOrDefault()):0.0} {Helper.WindUnits()}";

        private ICommand _paintWindUnitsCommand;

        /// <summary>
        /// Paints the wind label strip. The top label comes from the larger of the day's highest
        /// speed or gust and a default that depends on the wind unit setting, and the label step
        /// depends on that default. PaintWindCommand repeats the same calculation.
        /// </summary>
        public ICommand PaintWindUnitsCommand =>
            _paintWindUnitsCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {

                var info = args.EventArgs.Info;

                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                canvas.Clear();
                var iconHeight = _iconHeight * density;
                var rowHeight = _valueRowHeight * density;
                var datesHeight = _datesHeight * density;
                var verticalSpace = _verticalSpace * density;
                // km/h uses 50, m/s uses 15, and every other unit uses 8. Against the step rules,
                // 50 falls under "> 30" and gets step 10, while 15 and 8 keep step 4.
                var defaultUpper = Settings.WindType == WindType.Kmh ? 50 :
                    Settings.WindType == WindType.Ms ? 15 : 8;
                var step = 4;
                if (defaultUpper > 50)
                {
                    step = 20;
                }
                else if (defaultUpper > 30)
                {
                    step = 10;
                }
                else if (defaultUpper > 20)
                {
                    step = 5;
                }

                var max = Day.Forecast.Max(l => l.Wind.WindSpeedVal.GetValueOrDefault());
                var maxGusts = Day.Forecast.Max(l => l.Wind.GustsVal.GetValueOrDefault());
                // modValue is the largest of speed, gusts and the default. It is truncated to int
                // and passed to GetModValue with the step and Direction.Up. With km/h, a top speed
                // of 22 and gusts of 47.8, modValue is 50.
                var modValue = Math.Max(Math.Max(max, maxGusts), defaultUpper);
                var higherResult = Helper.GetModValue((int) modValue, step, Helper.Direction.Up);
                const int lower = 0;

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 10f * density;
                    // The background width is measured from the unit text, not from the numeric
                    // labels.
                    var text = GetWindSpeedUnit();
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphValuesBackgroundColor"]));
                        paint.Style = SKPaintStyle.StrokeAndFill;
                        paint.StrokeWidth = 1f;
                        canvas.DrawRect(new SKRectI(0, 0, (int) (itemRect.Width + 10f * density),
                            (int) (info.Height - _datesHeight * density)), paint);
                    }
                }

                // Wind has three value rows (direction, gusts, speed) below the icon row, so
                // 3·rowHeight is reserved. At density 2 on a 420 px canvas, topRow = 420 − 60 − 60
                // − 108 − 24 = 168 px.
                var topRow = info.Height - iconHeight - datesHeight - 3d * rowHeight - verticalSpace;
                var range = higherResult - lower;
                // stepCount is the number of steps between labels; a top label of 50 in steps of
                // 10 gives 5 steps and 6 labels.
                var stepCount = range / step;
                var space = topRow / stepCount;

                for (var i = stepCount; i > -1; i--)
                {
                    var lineValue = space * i + iconHeight + 3 * rowHeight + verticalSpace / 2;
                    using var textPaint = new SKPaint();
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphLegendColor"]));
                        textPaint.TextSize = 10f * density;
                        // Label i reads higherResult - step * i. Row 0 is the top line and row
                        // stepCount is 0.
                        var text = $"{higherResult - step * i}";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, 10, (int) lineValue + itemRect.Height / 2,
                            textPaint);
                    }
                }

                using var unitTextPaint = new SKPaint();
                {
                    unitTextPaint.IsAntialias = true;
                    unitTextPaint.Style = SKPaintStyle.Fill;
                    unitTextPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    unitTextPaint.TextSize = 10f * density;
                    var text = GetWindSpeedUnit();
                    var itemRect = new SKRect();

                    unitTextPaint.MeasureText(text, ref itemRect);
                    // The unit text is centred on the boundary between the gust row and the speed
                    // row, at iconHeight + 2·rowHeight.
                    canvas.DrawText(text, 5f * density, (int) iconHeight + (int) (rowHeight * 2) + itemRect.Height / 2,
                        unitTextPaint);
                }

            }, args => true);

        private ICommand _paintWindCommand;

        /// <summary>
        /// Paints the wind plot: hour band, grid, per-hour lines and labels, an arrow per hour in
        /// the icon row, and the direction, gust and speed texts. It then draws the speed line and
        /// the gust line with their dots, and finally the past-hours shading.
        /// </summary>
        public ICommand PaintWindCommand =>
            _paintWindCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {
                var info = args.EventArgs.Info;
                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                canvas.Clear();
                var iconHeight = _iconHeight * density;
                var rowHeight = _valueRowHeight * density;
                var datesHeight = _datesHeight * density;
                var datesSpace = _datesSpace * density;
                var verticalSpace = _verticalSpace * density;
                var startSpace = _startSpace * density;
                var newDayLeft = _newDayLeft * density;
                var newDayTop = _newDayTop * density;
                var topRow = info.Height - iconHeight - datesHeight - 3 * rowHeight - verticalSpace;
                var points = Day.Forecast.Count;
                var valueSpace = (info.Width - startSpace) / points;
                using (var p = new SKPaint())
                {
                    p.IsAntialias = true;
                    p.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["SeparatorColor"]));
                    p.Style = SKPaintStyle.StrokeAndFill;
                    p.StrokeWidth = 1f;
                    canvas.DrawRect(new SKRectI(0, (int) (info.Height - datesHeight + datesSpace), info.Width,
                        info.Height), p);
                }

                using (var stream = Helper.GetStreamForEmbeddedResource(
                    $"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.GraphIcons.icon_uhr.svg"))
                {
                    if (stream != null)
                    {
                        var svg = new SKSvg(new SKSize(12 * density, 12 * density));
                        svg.Load(stream);
                        var uhrLeft = 5f * density;
                        var uhrTop = (float) ((datesHeight - datesSpace) / 2f - svg.Picture.CullRect.Height / 2 + iconHeight +
                                     3f * rowHeight + topRow + verticalSpace + datesSpace);
                        canvas.DrawPicture(svg.Picture, uhrLeft, uhrTop);
                    }
                }

                var topLine = new SKPath();
                var bottomLine = new SKPath();
                var defaultUpper = Settings.WindType == WindType.Kmh ? 50 :
                    Settings.WindType == WindType.Ms ? 15 : 8;
                var step = 4;
                if (defaultUpper > 50)
                {
                    step = 20;
                }
                else if (defaultUpper > 30)
                {
                    step = 10;
                }
                else if (defaultUpper > 20)
                {
                    step = 5;
                }

                var max = Day.Forecast.Max(l => l.Wind.WindSpeedVal.GetValueOrDefault());
                var maxGusts = Day.Forecast.Max(l => l.Wind.GustsVal.GetValueOrDefault());
                var modValue = Math.Max(Math.Max(max, maxGusts), defaultUpper);
                var higherResult = Helper.GetModValue((int) modValue, step, Helper.Direction.Up);
                const int lowerResult = 0;
                var range = higherResult - lowerResult;
                // space is the whole plot height, and directValueToPixel holds the distance
                // between grid lines, topRow / stepCount.
                var space = topRow;
                var stepCount = (int) (range / step);
                var directValueToPixel = space / stepCount;
                var gridLines = new SKPath();
                for (var i = stepCount; i > -1; i--)
                {
                    var lineValue = directValueToPixel * i + iconHeight + 3 * rowHeight + verticalSpace / 2f;
                    gridLines.MoveTo(0, (int) lineValue);
                    gridLines.LineTo(info.Width, (int) lineValue);
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["SeparatorColor"]));
                    paint.StrokeWidth = 2f;
                    canvas.DrawPath(gridLines, paint);
                }

                var lastPosition = 0f;
                var counter = 1;
                var lastDay = -1;
                foreach (var f in Day.Forecast)
                {
                    if (counter == 1)
                    {
                        lastDay = f.Time.Day;
                    }

                    // Speed is rounded and mapped on 0…range. With range 50 and topRow 168, a
                    // speed of 22 gives 168 − 3.36 · 22 = 94.08; adding the plot top 60 + 108 + 12
                    // = 180 gives y = 274.
                    var value = (int) Math.Round(topRow -
                                                 space / range * (Math.Round(f.Wind.WindSpeedVal.GetValueOrDefault()) - lowerResult) +
                                                 iconHeight + 3 * rowHeight + verticalSpace / 2f);
                    var line = valueSpace * counter - valueSpace / 2 + startSpace;
                    var vertical = new SKPath();
                    vertical.MoveTo(line, info.Height - datesHeight);
                    // The hour line reaches up to iconHeight + 3·rowHeight, just above the plot.
                    vertical.LineTo(line, (float) (iconHeight + 3 * rowHeight));

                    var lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["SeparatorColor"]));
                    if (f.Time.Day != lastDay)
                    {
                        lastDay = f.Time.Day;
                        lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        using (var textPaint = new SKPaint())
                        {
                            textPaint.IsAntialias = true;
                            textPaint.Style = SKPaintStyle.Fill;
                            textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphMainColor"]));
                            textPaint.TextSize = 13f * density;
                            textPaint.TextAlign = SKTextAlign.Left;
                            var text = $"{f.Time:dd MMM}";
                            var itemRect = new SKRect();
                            textPaint.MeasureText(text, ref itemRect);

                            canvas.DrawText(text, line + newDayLeft * density,
                                (float) (iconHeight + 3 * rowHeight + newDayTop * density), textPaint);
                        }
                    }

                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Style = SKPaintStyle.Stroke;
                        paint.Color = lineColor;
                        paint.StrokeWidth = 2f;
                        canvas.DrawPath(vertical, paint);
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphLegendColor"]));
                        textPaint.TextSize = 14f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        var text = $"{f.Time:HH}:00";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line,
                            info.Height - (datesHeight - datesSpace) + (datesHeight - datesSpace) / 2 +
                            itemRect.Height / 2, textPaint);
                    }

                    // The arrow is drawn only when the entry has a weather symbol icon name. Its
                    // resource path ends with f.Wind.SvgWindSymbol as given, and a null stream is
                    // skipped.
                    if (!string.IsNullOrEmpty(f.WeatherSymbol?.Icon))
                    {
                        using (var stream =
                            Helper.GetStreamForEmbeddedResource(
                                $"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.WindArrows.{f.Wind.SvgWindSymbol}"))
                        {
                            if (stream != null)
                            {
                                var svg = new SKSvg(new SKSize(18 * density, 18 * density));
                                svg.Load(stream);
                                var iconLeft = line - svg.Picture.CullRect.Width / 2f;
                                var iconTop = (float) (iconHeight / 2 - svg.Picture.CullRect.Height / 2);
                                canvas.DrawPicture(svg.Picture, iconLeft, iconTop);
                            }
                        }
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        // The three rows hold the direction text, the gusts in the gust colour,
                        // and the speed, each centred in its row.
                        var text = $"{f.Wind.WindDirectionText}";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line, (float) iconHeight + (float) rowHeight / 2 + itemRect.Height / 2,
                            textPaint);
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphGustsColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        var text = $"{f.Wind.GustsWoUnitText}";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line,
                            (float) iconHeight + (float) rowHeight + (float) rowHeight / 2 + itemRect.Height / 2, textPaint);
                    }

                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Center;
                        var text = $"{f.Wind.WindSpeedWoUnitText}";
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, line,
                            (float) iconHeight + (float) rowHeight * 2f + (float) rowHeight / 2 + itemRect.Height / 2,
                            textPaint);
                    }

                    if (counter == 1)
                    {
                        topLine.MoveTo((int) (valueSpace / 2 + startSpace), value);
                    }
                    else
                    {
                        topLine.LineTo(line, value);
                    }

                    if (_showGraphPoints)
                    {
                        using (var paint = new SKPaint())
                        {
                            paint.IsAntialias = true;
                            paint.Style = SKPaintStyle.StrokeAndFill;
                            paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphMainColor"]));
                            paint.StrokeWidth = 3f;
                            canvas.DrawCircle(line, value, 3f, paint);
                        }
                    }

                    // Gusts use the same mapping as the speed. When range truncates to 0, the gust
                    // point goes to (int)space / 2 − _graphSpace instead.
                    int lowerValue;
                    if ((int) range != 0)
                    {
                        lowerValue = (int) Math.Round(topRow -
                                                      space / range * (Math.Round(f.Wind.GustsVal.GetValueOrDefault()) -
                                                                            lowerResult) +
                                                      iconHeight + 3 * rowHeight +
                                                      verticalSpace / 2f);
                    }
                    else
                    {
                        lowerValue = (int) space / 2 - _graphSpace;
                    }

                    lastPosition = valueSpace * counter - valueSpace / 2 + startSpace;
                    // Unlike the temperature ground area, the gust path starts with MoveTo at the
                    // first point and is only stroked, never filled.
                    if (counter == 1)
                    {
                        bottomLine.MoveTo((int) (valueSpace / 2 + startSpace), lowerValue);
                    }
                    else
                    {
                        bottomLine.LineTo(lastPosition, lowerValue);
                    }

                    if (_showGraphPoints)
                    {
                        using (var paint = new SKPaint())
                        {
                            paint.IsAntialias = true;
                            paint.Style = SKPaintStyle.StrokeAndFill;
                            paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphGustsColor"]));
                            paint.StrokeWidth = 3f;
                            canvas.DrawCircle(lastPosition, lowerValue, 3f, paint);
                        }
                    }

                    counter++;
                }

                // The speed line is stroked first and the gust line second, so the gust line lies
                // on top where the two cross.
                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphMainColor"]));
                    paint.StrokeWidth = 2f;
                    paint.StrokeCap = SKStrokeCap.Butt;
                    canvas.DrawPath(topLine, paint);
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphGustsColor"]));
                    paint.StrokeWidth = 2f;
                    paint.StrokeCap = SKStrokeCap.Butt;
                    canvas.DrawPath(bottomLine, paint);
                }

                DrawPastShading(canvas, info, startSpace, valueSpace, datesHeight,
                    iconHeight + 3f * rowHeight + verticalSpace / 2f);
            }, args => true);

        private double _dewY;

        public double DewY
        {
            get => _dewY;
            set
            {
                if (_dewY == value)
                {
                    return;
                }

                _dewY = value;
                RaisePropertyChanged(nameof(DewY));
            }
        }

        private double _dewHeight;

        public double DewHeight
        {
            get => _dewHeight;
            set
            {
                if (_dewHeight == value)
                {
                    return;
                }

                _dewHeight = value;
                RaisePropertyChanged(nameof(DewHeight));
            }
        }

        private double _dewHeaderY;

        public double DewHeaderY
        {
            get => _dewHeaderY;
            set
            {
                if (_dewHeaderY == value)
                {
                    return;
                }

                _dewHeaderY = value;
                RaisePropertyChanged(nameof(DewHeaderY));
            }
        }

        private double _dewHeaderHeight;

        public double DewHeaderHeight
        {
            get => _dewHeaderHeight;
            set
            {
                if (_dewHeaderHeight == value)
                {
                    return;
                }

                _dewHeaderHeight = value;
                RaisePropertyChanged(nameof(DewHeaderHeight));
            }
        }

        private ICommand _paintDewUnitsCommand;

        /// <summary>
        /// Paints the dew label strip: the four dew level texts on four grid lines, with level 3 at
        /// the top and level 0 at the bottom, over a plot with no icon or value rows.
        /// </summary>
        public ICommand PaintDewUnitsCommand =>
            _paintDewUnitsCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {

                var info = args.EventArgs.Info;

                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                canvas.Clear();
                var iconHeight = 0;
                var rowHeight = 0;
                var datesHeight = _datesHeight * density;
                var verticalSpace = _verticalSpace * density;
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 10f * density;
                    // The strip width is taken from the level text with the most characters.
                    var text = _dewTextList.OrderByDescending(r => r.Text.Length).FirstOrDefault()?.Text;
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphValuesBackgroundColor"]));
                        paint.Style = SKPaintStyle.StrokeAndFill;
                        paint.StrokeWidth = 1f;
                        canvas.DrawRect(new SKRectI(0, 0, (int) (itemRect.Width + 10f * density),
                            (int) (info.Height - _datesHeight * density)), paint);
                    }
                }

                var topRow = info.Height - iconHeight - datesHeight - 2 * rowHeight -
                             verticalSpace; // icon row 30 rowheight 18
                // Three steps give four lines, one for each dew level.
                var difference = 3; 
                var lines = difference;
                var space = topRow / lines;
                for (var i = lines; i > -1; i--)
                {
                    var lineValue = (float)space * i + iconHeight + 2 * rowHeight + verticalSpace / 2;
                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["TextPrimaryColor"]));
                        textPaint.TextSize = 10f * density;
                        // Line i shows the level whose Value is 3 − i, so the top line (i = 0)
                        // shows level 3.
                        var text = _dewTextList.FirstOrDefault(l => l.Value == difference - i)
                            ?.Text;
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, 10, (int) lineValue + itemRect.Height / 2,
                            textPaint);
                    }
                }

            }, args => true);

        private ICommand _paintDewCommand;

        /// <summary>
        /// Paints the dew plot: hour band, four grid lines for the levels, one bar per entry whose
        /// height is its dew level, and per-hour lines and labels, then the past-hours shading.
        /// There is no curve and no value row.
        /// </summary>
        public ICommand PaintDewCommand => _paintDewCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
        {
            var info = args.EventArgs.Info;
            var surface = args.EventArgs.Surface;
            var canvas = surface.Canvas;
            canvas.Clear();
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var density = (float) displayInfo.Density;
            canvas.Clear();
            var iconHeight = 0;
            var rowHeight = 0;
            var datesHeight = _datesHeight * density;
            var datesSpace = _datesSpace * density;
            var verticalSpace = _verticalSpace * density;
            var startSpace = _startSpace * density;
            var newDayLeft = _newDayLeft * density;
            var newDayTop = _newDayTop * density;
            // With no rows, topRow is Height − datesHeight − verticalSpace. A 300 px canvas at
            // density 2 gives 216 px, so the level lines are 72 px apart at y 12, 84, 156 and 228.
            var topRow = info.Height - iconHeight - datesHeight - 2 * rowHeight -
                         verticalSpace; // icon row 30 rowheight 18
            var points = Day.Forecast.Count;
            var valueSpace = (info.Width - startSpace) / points;
            using (var p = new SKPaint())
            {
                p.IsAntialias = true;
                p.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["SeparatorColor"]));
                p.Style = SKPaintStyle.StrokeAndFill;
                p.StrokeWidth = 1f;
                canvas.DrawRect(new SKRectI(0, (int) (info.Height - datesHeight + datesSpace), info.Width,
                    info.Height), p);
            }

            using (var stream = Helper.GetStreamForEmbeddedResource(
                $"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.GraphIcons.icon_uhr.svg"))
            {
                if (stream != null)
                {
                    var svg = new SKSvg(new SKSize(12 * density, 12 * density));
                    svg.Load(stream);
                    var uhrLeft = 5f * density;
                    var uhrTop = (float) ((datesHeight - datesSpace) / 2f - svg.Picture.CullRect.Height / 2 + iconHeight +
                                 2 * rowHeight + topRow + verticalSpace + datesSpace);
                    canvas.DrawPicture(svg.Picture, uhrLeft, uhrTop);
                }
            }

            // The range is fixed at 3, one grid step for each dew level above 0.
            var range = 3;
            double space = topRow;
            var lines = range;
            double stepHeight = space / lines;
            var gridLines = new SKPath();
            for (var i = lines; i > -1; i--)
            {
                var lineValue = stepHeight * i + iconHeight + 2 * rowHeight + verticalSpace / 2f;
                gridLines.MoveTo(0, (int) lineValue);
                gridLines.LineTo(info.Width, (int) lineValue);
            }

            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Style = SKPaintStyle.Stroke;
                paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["SeparatorColor"]));
                paint.StrokeWidth = 2f;
                canvas.DrawPath(gridLines, paint);
            }

            var counter = 1;
            var lastDay = -1;
            foreach (var f in Day.Forecast)
            {
                if (counter == 1)
                {
                    lastDay = f.Time.Day;
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Color =
                        SKColor.Parse(Layout.AddAlphaChannel(
                            Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphRainColor"]), 60));
                    paint.Style = SKPaintStyle.StrokeAndFill;
                    paint.StrokeWidth = 1f;
                    int rectHeight;
                    if (range != 0)
                    {
                        double directValToPixel = topRow / range;
                        // The level is found by exact text match between f.Dew.DewText and the
                        // localized texts from InitGraphTexts. A text that matches none gives a
                        // null value and so the 5 px minimum bar.
                        var value = _dewTextList.FirstOrDefault(l => l.Text == f.Dew.DewText)?.Value;
                        var result = directValToPixel * value;
                        // Height is the level times topRow / 3, with a minimum of 5 px. Level 2 on
                        // the 216 px example is 144 px, and its top at 300 − 144 − 12 − 60 = 84
                        // lands on the grid line labelled with level 2.
                        rectHeight = (int) Math.Max(Math.Round(result.GetValueOrDefault()), 5d);
                    }
                    else
                    {
                        rectHeight = 5;
                    }

                    var width = valueSpace / 2f;
                    var left = (int) (counter * valueSpace - valueSpace / 2 - width / 2f + startSpace);
                    var top = (int) (info.Height - rectHeight - verticalSpace / 2d - datesHeight);
                    var right = left + width;
                    var bottom = (int) (info.Height - verticalSpace / 2d - datesHeight);
                    var itemRect = new SKRectI(left, top, (int) right, bottom);
                    canvas.DrawRect(itemRect, paint);
                }

                var line = valueSpace * counter - valueSpace / 2 + startSpace;
                var vertical = new SKPath();
                vertical.MoveTo(line, info.Height - datesHeight);
                // With iconHeight and rowHeight both 0, the hour line reaches the top edge of the
                // canvas.
                vertical.LineTo(line, iconHeight + 2 * rowHeight);

                var lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["SeparatorColor"]));
                if (f.Time.Day != lastDay)
                {
                    lastDay = f.Time.Day;
                    lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphMainColor"]));
                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Left;
                        var text = $"{f.Time:dd MMM}";
                        var itemRect = new SKRect();
                        textPaint.MeasureText(text, ref itemRect);

                        canvas.DrawText(text, line + newDayLeft * density, 
                            iconHeight + 2 * rowHeight + newDayTop * density, textPaint);
                    }
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = lineColor;
                    paint.StrokeWidth = 2f;
                    canvas.DrawPath(vertical, paint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 14f * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = $"{f.Time:HH}:00";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    canvas.DrawText(text, line,
                        info.Height - (datesHeight - datesSpace) + (datesHeight - datesSpace) / 2 +
                        itemRect.Height / 2,
                        textPaint);
                }

                counter++;
            }

            // The marker bar starts at verticalSpace / 2, which is the plot top when there are no
            // rows.
            DrawPastShading(canvas, info, startSpace, valueSpace, datesHeight, verticalSpace / 2);
        }, args => true);

        private double _evaporationY;

        public double EvaporationY
        {
            get => _evaporationY;
            set
            {
                if (_evaporationY == value)
                {
                    return;
                }

                _evaporationY = value;
                RaisePropertyChanged(nameof(EvaporationY));
            }
        }

        private double _evaporationHeight;

        public double EvaporationHeight
        {
            get => _evaporationHeight;
            set
            {
                if (_evaporationHeight == value)
                {
                    return;
                }

                _evaporationHeight = value;
                RaisePropertyChanged(nameof(EvaporationHeight));
            }
        }

        private double _evaporationHeaderY;

        public double EvaporationHeaderY
        {
            get => _evaporationHeaderY;
            set
            {
                if (_evaporationHeaderY == value)
                {
                    return;
                }

                _evaporationHeaderY = value;
                RaisePropertyChanged(nameof(EvaporationHeaderY));
            }
        }

        private double _evaporationHeaderHeight;

        public double EvaporationHeaderHeight
        {
            get => _evaporationHeaderHeight;
            set
            {
                if (_evaporationHeaderHeight == value)
                {
                    return;
                }

                _evaporationHeaderHeight = value;
                RaisePropertyChanged(nameof(EvaporationHeaderHeight));
            }
        }

        private ICommand _paintEvaporationUnitsCommand;

        /// <summary>
        /// Paints the evaporation label strip: three level texts on three grid lines, with level 2
        /// at the top and level 0 at the bottom.
        /// </summary>
        public ICommand PaintEvaporationUnitsCommand =>
            _paintEvaporationUnitsCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
            {

                var info = args.EventArgs.Info;

                var surface = args.EventArgs.Surface;
                var canvas = surface.Canvas;
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var density = (float) displayInfo.Density;
                canvas.Clear();
                var iconHeight = 0;
                var rowHeight = 0;
                var datesHeight = _datesHeight * density;
                var verticalSpace = _verticalSpace * density;
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 10f * density;
                    var text = _evaporationTextList.OrderByDescending(r => r.Text.Length).FirstOrDefault()?.Text;
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphValuesBackgroundColor"]));
                        paint.Style = SKPaintStyle.StrokeAndFill;
                        paint.StrokeWidth = 1f;
                        canvas.DrawRect(new SKRectI(0, 0, (int) (itemRect.Width + 10f * density),
                            (int) (info.Height - _datesHeight * density)), paint);
                    }
                }

                var topRow = info.Height - iconHeight - datesHeight - 2 * rowHeight -
                             verticalSpace; // icon row 30 rowheight 18
                // Two steps give three lines, one per evaporation level. Line i shows the level
                // whose Value is 2 − i.
                var difference = 2;
                var lines = difference;
                var space = topRow / lines;
                for (var i = lines; i > -1; i--)
                {
                    // iconHeight and rowHeight are 0 here, so the plot's line formula reduces to
                    // space · i + verticalSpace / 2.
                    var lineValue = (float)space * i + verticalSpace / 2;
                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["TextPrimaryColor"]));
                        textPaint.TextSize = 10f * density;
                        var text = _evaporationTextList.FirstOrDefault(l => l.Value == difference - i)
                            ?.Text;
                        var itemRect = new SKRect();

                        textPaint.MeasureText(text, ref itemRect);
                        canvas.DrawText(text, 10, (int) lineValue + itemRect.Height / 2,
                            textPaint);
                    }
                }

            }, args => true);

        private ICommand _paintEvaporationCommand;

        /// <summary>
        /// Paints the evaporation plot like the dew plot, but with three levels on two steps and
        /// bars matched against f.Evaporation.EvaporationText.
        /// </summary>
        public ICommand PaintEvaporationCommand => _paintEvaporationCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
        {
            var info = args.EventArgs.Info;
            var surface = args.EventArgs.Surface;
            var canvas = surface.Canvas;
            canvas.Clear();
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var density = (float) displayInfo.Density;
            canvas.Clear();
            var iconHeight = 0;
            var rowHeight = 0;
            var datesHeight = _datesHeight * density;
            var datesSpace = _datesSpace * density;
            var verticalSpace = _verticalSpace * density;
            var startSpace = _startSpace * density;
            var newDayLeft = _newDayLeft * density;
            var newDayTop = _newDayTop * density;
            var topRow = info.Height - iconHeight - datesHeight - 2 * rowHeight -
                         verticalSpace; // icon row 30 rowheight 18
            var points = Day.Forecast.Count;
            var valueSpace = (info.Width - startSpace) / points;
            using (var p = new SKPaint())
            {
                p.IsAntialias = true;
                p.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["SeparatorColor"]));
                p.Style = SKPaintStyle.StrokeAndFill;
                p.StrokeWidth = 1f;
                canvas.DrawRect(new SKRectI(0, (int) (info.Height - datesHeight + datesSpace), info.Width,
                    info.Height), p);
            }

            using (var stream = Helper.GetStreamForEmbeddedResource(
                $"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.GraphIcons.icon_uhr.svg"))
            {
                if (stream != null)
                {
                    var svg = new SKSvg(new SKSize(12 * density, 12 * density));
                    svg.Load(stream);
                    var uhrLeft = 5f * density;
                    var uhrTop = (float) ((datesHeight - datesSpace) / 2f - svg.Picture.CullRect.Height / 2 + iconHeight +
                                 2 * rowHeight + topRow + verticalSpace + datesSpace);
                    canvas.DrawPicture(svg.Picture, uhrLeft, uhrTop);
                }
            }

            // The range is fixed at 2, one grid step for each evaporation level above 0.
            var range = 2;
            double space = topRow;
            var lines = range;
            double stepHeight = space / lines;
            var gridLines = new SKPath();
            for (var i = lines; i > -1; i--)
            {
                var lineValue = stepHeight * i + iconHeight + 2 * rowHeight + verticalSpace / 2f;
                gridLines.MoveTo(0, (int) lineValue);
                gridLines.LineTo(info.Width, (int) lineValue);
            }

            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Style = SKPaintStyle.Stroke;
                paint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["SeparatorColor"]));
                paint.StrokeWidth = 2f;
                canvas.DrawPath(gridLines, paint);
            }

            var counter = 1;
            var lastDay = -1;
            foreach (var f in Day.Forecast)
            {
                if (counter == 1)
                {
                    lastDay = f.Time.Day;
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Color =
                        SKColor.Parse(Layout.AddAlphaChannel(
                            Extensions.ToHexString((Color) Application.Current
                                .Resources["GraphRainColor"]), 60));
                    paint.Style = SKPaintStyle.StrokeAndFill;
                    paint.StrokeWidth = 1f;
                    int rectHeight;
                    if (range != 0)
                    {
                        double directValToPixel = topRow / range;
                        // On the 216 px example the lines are 108 px apart, so level 1 gives a 108
                        // px bar whose top, 300 − 108 − 12 − 60 = 120, meets the middle line. A
                        // text with no exact match gives 5 px.
                        var value = _evaporationTextList.FirstOrDefault(l => l.Text == f.Evaporation.EvaporationText)?.Value;
                        var result = directValToPixel * value;
                        rectHeight = (int) Math.Max(Math.Round(result.GetValueOrDefault()), 5d);
                    }
                    else
                    {
                        rectHeight = 5;
                    }
                    var width = valueSpace / 2f;
                    var left = (int)(counter * valueSpace - valueSpace / 2 - width / 2f + startSpace);
                    var top = (int)(info.Height - rectHeight - verticalSpace / 2d - datesHeight);
                    var right = left + width;
                    var bottom = (int)(info.Height - verticalSpace / 2d - datesHeight);
                    var itemRect = new SKRectI(left, top, (int)right, bottom);
                    canvas.DrawRect(itemRect, paint);
                }

                var line = valueSpace * counter - valueSpace / 2 + startSpace;
                var vertical = new SKPath();
                vertical.MoveTo(line, info.Height - datesHeight);
                vertical.LineTo(line, iconHeight + 2 * rowHeight);

                var lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                    .Resources["SeparatorColor"]));
                if (f.Time.Day != lastDay)
                {
                    lastDay = f.Time.Day;
                    lineColor = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphMainColor"]));
                    using (var textPaint = new SKPaint())
                    {
                        textPaint.IsAntialias = true;
                        textPaint.Style = SKPaintStyle.Fill;
                        textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                            .Resources["GraphMainColor"]));
                        textPaint.TextSize = 13f * density;
                        textPaint.TextAlign = SKTextAlign.Left;
                        var text = $"{f.Time:dd MMM}";
                        var itemRect = new SKRect();
                        textPaint.MeasureText(text, ref itemRect);

                        canvas.DrawText(text, line + newDayLeft * density,
                            iconHeight + 2 * rowHeight + newDayTop * density, textPaint);
                    }
                }

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = lineColor;
                    paint.StrokeWidth = 2f;
                    canvas.DrawPath(vertical, paint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphLegendColor"]));
                    textPaint.TextSize = 14f * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = $"{f.Time:HH}:00";
                    var itemRect = new SKRect();

                    textPaint.MeasureText(text, ref itemRect);
                    canvas.DrawText(text, line,
                        info.Height - (datesHeight - datesSpace) + (datesHeight - datesSpace) / 2 +
                        itemRect.Height / 2,
                        textPaint);
                }

                counter++;
            }

            DrawPastShading(canvas, info, startSpace, valueSpace, datesHeight, verticalSpace / 2);
        }, args => true);

        /// <summary>
        /// Shades the part of today's plot that lies before the current hour and draws a thin
        /// marker bar at its right edge. Every plot command calls this as its last step. lineTop is
        /// where the marker starts, the top of that plot's area.
        /// </summary>
        private void DrawPastShading(SKCanvas canvas, SKImageInfo info, float startSpace, float valueSpace, float datesHeight, double lineTop)
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var density = (float) displayInfo.Density;
            var now = DateTime.Now;
            // Nothing is drawn unless Day.Date equals today's date exactly.
            if (Day.Date != now.Date)
            {
                return;
            }

            // Counts entries whose Time.Hour is before the current hour. If SetData kept today's
            // entries from the current hour on, this is 0 and only the marker at startSpace shows.
            // After the UTC cut it can be larger: with Time one hour ahead of TimeUtc, at 18:20
            // the chart keeps entries from 16:00, and the 16:00 and 17:00 entries give pastCount
            // 2.
            var pastCount = Day.Forecast.Count(f => f.Time.Hour < now.Hour);
            using (var p = new SKPaint())
            {
                p.IsAntialias = true;
                p.Color = SKColor.Parse(Layout.AddAlphaChannel(Extensions.ToHexString((Color) Application.Current
                    .Resources["GraphPastShadingColor"]), "CC"));
                p.Style = SKPaintStyle.StrokeAndFill;
                p.StrokeWidth = 1f;
                // The shaded rectangle covers pastCount slots from startSpace down to the hour
                // band. With pastCount 2, valueSpace 50 and startSpace 50, it spans x 50 to 150.
                canvas.DrawRect(new SKRectI((int) startSpace, 0, (int) (valueSpace * pastCount + startSpace),
                    (int) (info.Height - datesHeight)), p);
            }

            using (var p = new SKPaint())
            {
                p.IsAntialias = true;
                p.Color = SKColor.Parse(Layout.AddAlphaChannel(Extensions.ToHexString((Color) Application.Current
                    .Resources["GraphRainColor"]), "88"));
                p.Style = SKPaintStyle.StrokeAndFill;
                p.StrokeWidth = 1f;
                // The marker is 1.2·density wide and centred on that boundary. At density 2 it
                // runs from 148.8 to 151.2, which the casts turn into 148 and 151.
                canvas.DrawRect(
                    new SKRectI((int) (valueSpace * pastCount + startSpace - 0.6 * density), (int) lineTop,
                        (int) (valueSpace * pastCount + startSpace + 0.6 * density), (int) (info.Height - datesHeight)),
                    p);
            }
        }

        /// <summary>
        /// Rebuilds both level lists with localized texts, where Value is the level number. The dew
        /// and evaporation charts rely on the highest Values, 3 and 2, matching their fixed ranges.
        /// </summary>
        private void InitGraphTexts()
        {
            _dewTextList = new List<ValueTextItem>
            {
                new ValueTextItem
                {
                    Value = 0,
                    Text = Lang.GetString("keine")
                },
                new ValueTextItem
                {
                    Value = 1,
                    Text = Lang.GetString("leicht")
                },
                new ValueTextItem
                {
                    Value = 2,
                    Text = Lang.GetString("mäßig")
                },
                new ValueTextItem
                {
                    Value = 3,
                    Text = Lang.GetString("stark")
                }
            };

            _evaporationTextList = new List<ValueTextItem>
            {
                new ValueTextItem
                {
                    Value = 0, 
                    Text = Lang.GetString("gering")
                },
                new ValueTextItem
                {
                    Value = 1, 
                    Text = Lang.GetString("mäßig")
                },
                new ValueTextItem
                {
                    Value = 2, 
                    Text = Lang.GetString("hoch")
                }
            };
        }

        /// <summary>
        /// Returns the localized wind speed unit for the current Settings.WindType. An unknown type
        /// falls back to the km/h text, and a null translation becomes "".
        /// </summary>
        private string GetWindSpeedUnit()
        {
            return Settings.WindType switch
            {
                WindType.Kmh => Lang.GetString("km/h") ?? "",
                WindType.Bft => Lang.GetString("Bft") ?? "",
                WindType.Ms => Lang.GetString("m/s") ?? "",
                _ => Lang.GetString("km/h") ?? ""
            };
        }

        /// <summary>
        /// Measures text with a new paint that sets only TextSize and returns the width of the
        /// measured bounds. The temperature table uses it to lay out its columns.
        /// </summary>
        private float MeasureTextWidth(float size, string text)
        {
            using (var paint = new SKPaint
            {
                TextSize = size
            })
            {
                var rect = new SKRect();
                paint.MeasureText(text, ref rect);
                return rect.Width;
            }
        }

        private double _tempTableHeight;

        public double TempTableHeight
        {
            get => _tempTableHeight;
            set
            {
                if (_tempTableHeight == value)
                {
                    return;
                }

                _tempTableHeight = value;
                RaisePropertyChanged(nameof(TempTableHeight));
            }
        }

        private ICommand _paintTemperaturTableCommand;
        /// <summary>
        /// Paints the temperature table with one row per entry of TableForecasts: hour, weather
        /// icon, air and ground temperature, and the weather description right-aligned. The
        /// description is shortened when the row is too narrow.
        /// </summary>
        public ICommand PaintTemperaturTableCommand => _paintTemperaturTableCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
        {
            var info = args.EventArgs.Info;
            var surface = args.EventArgs.Surface;
            var canvas = surface.Canvas;
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var density = (float) displayInfo.Density;
            canvas.Clear();
            var rowHeight = _temperatureTableRowHeight * density;
            float headlineHeight; 
            using (var paint = new SKPaint())
            {
                paint.TextSize = standardTextSize * density;
                var rect = new SKRect();
                paint.MeasureText("J", ref rect);
                // The measured height of "J" at the standard size serves as the text height for
                // centring every row.
                headlineHeight = rect.Height;
            }

            // -1 means no truncation; only a positive limit shortens descriptions.
            int iconTextLimit = -1;
            var timeWidth = MeasureTextWidth(timeTextSize * density, "12:00");
            var tempWidth = MeasureTextWidth(standardTextSize * density, "-99° / -99°");
            var iconWidth = MeasureTextWidth(11f * density, "starkes Gewitter möglich");
            // A row needs the hour width, 40·density of spacing, the widest temperature text and
            // the width of a fixed long sample description. If these exceed the canvas width, a
            // character limit for descriptions is derived from the space that is left.
            if (timeWidth + 40f * density + tempWidth + iconWidth > info.Width)
            {
                var totalWidth = info.Width - (timeWidth + 40f * density + tempWidth);
                var desc = "...mmmmmmmmmmmmmmmmmmmmm";
                var width = MeasureTextWidth(11f * density, desc);
                // Drops one character at a time from a placeholder of three dots followed by wide
                // "m" letters. It stops once the placeholder fits the leftover width or only two
                // characters remain.
                while (width > totalWidth && desc.Length > 2)
                {
                    desc = desc.Substring(0, desc.Length - 1);
                    width = MeasureTextWidth(11f * density, desc);
                }

                // The three dots are not counted. A placeholder cut to 15 characters gives a limit
                // of 12, so a longer description shows its first 12 characters plus "...". A
                // placeholder of 3 or fewer characters gives 0 or less, which turns truncation
                // off.
                iconTextLimit = desc.Length - 3;
            }

            // Columns: the hour at the left edge, then the width beside the hour and description
            // widths split into halves of iconSpace. With width 700, hour 60 and description 300,
            // iconSpace is 170, the icon is centred at 145, and the temperature pair meets at
            // tempRight 315.
            var iconSpace = (info.Width - timeWidth - iconWidth) / 2f;
            var timeLeft = 0;

            var tempLeft = timeWidth;
            var tempRight = tempLeft + iconSpace + iconSpace / 2f;

            var descRight = info.Width;

            var line = 0;
            foreach (var f in TableForecasts)
            {
                line++;
                // Baseline of the 1-based row: the row centre plus half the text height. At
                // density 2 that is 45 + h / 2 for the first 90 px row and 135 + h / 2 for the
                // second.
                var top = (int) (rowHeight * line - rowHeight / 2 + headlineHeight / 2);
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphLegendColor"]));
                    textPaint.TextSize = timeTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Left;
                    var text = $"{f.Time:HH}:00";
                    canvas.DrawText(text, timeLeft, top, textPaint);
                }

                if (!string.IsNullOrEmpty(f.WeatherSymbol?.Icon))
                {
                    using (var stream = Helper.GetStreamForEmbeddedResource($"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.WeatherIcons.{f.WeatherSymbol.Icon.Replace(@"ö", "oe")}.svg"))
                    {
                        if (stream != null)
                        {
                            var svg = new SKSvg(new SKSize(40 * density, 40 * density));
                            svg.Load(stream);
                            // The icon is centred on the text baseline and raised by 5·density.
                            var iconTop = top - svg.Picture.CullRect.Height / 2f - 5f * density;
                            canvas.DrawPicture(svg.Picture, tempLeft + iconSpace / 2f - svg.Picture.CullRect.Width / 2f, iconTop);
                        }
                    }
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphMainColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Right;
                    var text = $"{f.Temperature.TempWoUnitText}° / {f.Temperature.TempGroundWoUnitText}°";
                    var textRect = new SKRect();
                    textPaint.MeasureText(text, ref textRect);
                    var airText = $"{f.Temperature.TempWoUnitText}° /";
                    var airTextRect = new SKRect();
                    textPaint.MeasureText(airText, ref airTextRect);
                    // The air part ends at tempRight, right-aligned. The ground part, in its own
                    // colour, starts there left-aligned with a leading space, so the "/" sits at
                    // the same x in every row.
                    canvas.DrawText(airText, tempRight, top, textPaint);
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphTemperatureGroundColor"]));
                    textPaint.TextAlign = SKTextAlign.Left;
                    canvas.DrawText($" {f.Temperature.TempGroundWoUnitText}°", tempRight, top, textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current
                        .Resources["GraphMainColor"]));
                    textPaint.TextSize = 11f * density;
                    textPaint.TextAlign = SKTextAlign.Right;
                    var text = f.WeatherSymbol?.Description ?? "";
                    // Applies the limit computed above; a text exactly at the limit is left whole.
                    if (iconTextLimit > 0 && text.Length > iconTextLimit)
                    {
                        text = $"{text.Substring(0, iconTextLimit)}...";
                    }
                    canvas.DrawText(text, descRight, top, textPaint);
                }
            }

        },
        args => true);

        private double _rainTableHeight;

        public double RainTableHeight
        {
            get => _rainTableHeight;
            set
            {
                if (_rainTableHeight == value)
                {
                    return;
                }

                _rainTableHeight = value;
                RaisePropertyChanged(nameof(RainTableHeight));
            }
        }

        private ICommand _paintRainTableCommand;
        /// <summary>
        /// Paints the precipitation table with one row per entry: hour, PoP with "%", amount with
        /// "mm", and relative humidity right-aligned.
        /// </summary>
        public ICommand PaintRainTableCommand => _paintRainTableCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
        {
            var info = args.EventArgs.Info;
            var surface = args.EventArgs.Surface;
            var canvas = surface.Canvas;
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var density = (float) displayInfo.Density;
            canvas.Clear();
            var rowHeight = _rainTableRowHeight * density;
            float headlineHeight; 
            using (var paint = new SKPaint())
            {
                paint.TextSize = standardTextSize * density;
                var rect = new SKRect();
                paint.MeasureText("J", ref rect);
                headlineHeight = rect.Height;
            }
            // The width is split into quarters with integer division. On 1000 px the PoP centre is
            // at 375, the amount centre at 625, and the humidity text ends at 1000.
            var timeSpace = info.Width / 4;
            var timeLeft = 0;

            var amountLeft = timeSpace + timeSpace / 2;
            var amountRight = timeSpace * 2 + timeSpace / 2;

            var humidityRight = info.Width;
            var line = 0;
            foreach (var f in TableForecasts)
            {
                line++;
                var top = (int) (rowHeight * line - rowHeight / 2 + headlineHeight / 2);
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphLegendColor"]));
                    textPaint.TextSize = timeTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Left;
                    var text = $"{f.Time:HH}:00";
                    canvas.DrawText(text, timeLeft, top, textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphRainColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = f.Precipitation.PoPTextWoUnit + " %";
                    canvas.DrawText(text, amountLeft, top, textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphRainColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = f.Precipitation.AmountTextWoUnit + " mm";
                    canvas.DrawText(text, amountRight, top, textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphMainColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Right;
                    var text = f.RelativeHumidityTextWoUnit + " %";
                    canvas.DrawText(text, humidityRight, top, textPaint);
                }

            }
        },
        args => true);

        private double _windTableHeight;

        public double WindTableHeight
        {
            get => _windTableHeight;
            set
            {
                if (_windTableHeight == value)
                {
                    return;
                }

                _windTableHeight = value;
                RaisePropertyChanged(nameof(WindTableHeight));
            }
        }

        private ICommand _paintWindTableCommand;
        /// <summary>
        /// Paints the wind table with one row per entry: hour, direction arrow, direction text,
        /// speed with unit, and gusts with unit right-aligned in the gust colour.
        /// </summary>
        public ICommand PaintWindTableCommand => _paintWindTableCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
        {
            var info = args.EventArgs.Info;
            var surface = args.EventArgs.Surface;
            var canvas = surface.Canvas;
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var density = (float) displayInfo.Density;
            canvas.Clear();
            var rowHeight = _windTableRowHeight * density;
            float headlineHeight; 
            using (var paint = new SKPaint())
            {
                paint.TextSize = standardTextSize * density;
                var rect = new SKRect();
                paint.MeasureText("J", ref rect);
                headlineHeight = rect.Height;
            }
            // The width is split into fifths. On 1000 px the arrow is centred at 300, the
            // direction text at 500 and the speed at 700, and the gusts end at 1000.
            var timeSpace = (int) (info.Width / 5f);
            var timeLeft = 0;
            var dirLeft = timeSpace;

            var amountLeft = timeSpace * 2 + timeSpace / 2;
            var amountRight = timeSpace * 3 + timeSpace / 2;

            var gustsRight = info.Width;
            var line = 0;
            foreach (var f in TableForecasts)
            {
                line++;
                var top = (int) (rowHeight * line - rowHeight / 2 + headlineHeight / 2);
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphLegendColor"]));
                    textPaint.TextSize = timeTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Left;
                    var text = $"{f.Time:HH}:00";
                    canvas.DrawText(text, timeLeft, top, textPaint);
                }

                // As in the wind plot, the arrow is drawn only when a weather symbol icon name is
                // present. The 30-unit arrow is centred on the baseline and raised by 5·density.
                if (!string.IsNullOrEmpty(f.WeatherSymbol?.Icon))
                {
                    const float iconSize = 30;
                    using (var stream = Helper.GetStreamForEmbeddedResource($"Resources.Svg.{Enum.GetName(typeof(Theme), App.AppTheme)}.WindArrows.{f.Wind.SvgWindSymbol}"))
                    {
                        if (stream != null)
                        {
                            var svg = new SKSvg(new SKSize(iconSize * density, iconSize * density));
                            svg.Load(stream);
                            var iconTop = top - svg.Picture.CullRect.Height / 2f - 5f * density;
                            canvas.DrawPicture(svg.Picture, dirLeft + timeSpace / 2 - svg.Picture.CullRect.Width / 2f, iconTop);
                        }
                    }
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphMainColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = f.Wind.WindDirectionText ?? "";
                    canvas.DrawText(text, amountLeft, top, textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphMainColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    // Null speed, gust or unit texts are drawn as empty strings, leaving only the
                    // separating space.
                    var text = (f.Wind.WindSpeedWoUnitText ?? "") + " " + (f.Wind.WindUnitText ?? "");
                    canvas.DrawText(text, amountRight, top, textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphGustsColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Right;
                    var text = (f.Wind.GustsWoUnitText ?? "") + " " + (f.Wind.WindUnitText ?? "");
                    canvas.DrawText(text, gustsRight, top, textPaint);
                }

            }
        },
        args => true);

        private double _dewTableHeight;

        public double DewTableHeight
        {
            get => _dewTableHeight;
            set
            {
                if (_dewTableHeight == value)
                {
                    return;
                }

                _dewTableHeight = value;
                RaisePropertyChanged(nameof(DewTableHeight));
            }
        }

        private ICommand _paintDewTableCommand;
        /// <summary>
        /// Paints the dew table with one row per entry: hour, the long dew text centred in the
        /// second third, and the evaporation text centred in the last third.
        /// </summary>
        public ICommand PaintDewTableCommand => _paintDewTableCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
        {
            var info = args.EventArgs.Info;
            var surface = args.EventArgs.Surface;
            var canvas = surface.Canvas;
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var density = (float) displayInfo.Density;
            canvas.Clear();
            // The row pitch comes from _rainTableRowHeight. It equals _dewTableRowHeight, which
            // SetData uses for DewTableHeight, and the two must stay equal for the rows to fill
            // the canvas.
            var rowHeight = _rainTableRowHeight * density;
            float headlineHeight; 
            using (var paint = new SKPaint())
            {
                paint.TextSize = standardTextSize * density;
                var rect = new SKRect();
                paint.MeasureText("J", ref rect);
                headlineHeight = rect.Height;
            }
            // The width is split into thirds. On 900 px the dew text is centred at 450 and the
            // evaporation text at 750.
            var timeSpace = (int)(info.Width / 3f);
            var timeLeft = 0;

            var amountLeft = timeSpace + timeSpace / 2;
            var amountRight = timeSpace * 2 + timeSpace / 2;

            var line = 0;
            foreach (var f in TableForecasts)
            {
                line++;
                var top = (int) (rowHeight * line - rowHeight / 2 + headlineHeight / 2);
                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphLegendColor"]));
                    textPaint.TextSize = timeTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Left;
                    var text = $"{f.Time:HH}:00";
                    canvas.DrawText(text, timeLeft, top, textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphRainColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = f.Dew.DewValueLongText ?? "";
                    canvas.DrawText(text, amountLeft, top, textPaint);
                }

                using (var textPaint = new SKPaint())
                {
                    textPaint.IsAntialias = true;
                    textPaint.Style = SKPaintStyle.Fill;
                    textPaint.Color = SKColor.Parse(Extensions.ToHexString((Color) Application.Current.Resources["GraphMainColor"]));
                    textPaint.TextSize = standardTextSize * density;
                    textPaint.TextAlign = SKTextAlign.Center;
                    var text = f.Evaporation.EvaporationText ?? "";
                    canvas.DrawText(text, amountRight, top, textPaint);
                }
            }
        },
        args => true);


        /// <summary>
        /// The whole forecast for the current location, with all its days. SetData replaces it and
        /// sets it to null on failure; the tabs, favourite and location properties read it.
        /// </summary>
        private Forecast _forecast;

        /// <summary>
        /// The day SetData should show. A value before today is moved to today's date, and it must
        /// equal a Day.Date exactly for that day to be found.
        /// </summary>
        private DateTime _selectedDay;

        /// <summary>
        /// True when the next ViewIsAppearing should reload from the repository. Init clears it
        /// after loading passed data, and that appearance sets it back to true.
        /// </summary>
        private bool _setData;

        private Day _day;

        /// <summary>
        /// The day that all chart painters draw from. If Equals finds the same day, the setter does
        /// nothing. Otherwise it raises notifications for the plot commands, the temperature and
        /// wind label strips, Gusts, PrognoseDate, DayChangeTabbedCommand and Day, so bindings on
        /// them are read again.
        /// </summary>
        public Day Day
        {
            get => _day;
            set
            {
                if (Equals(_day, value))
                {
                    return;
                }

                _day = value;
                // The rain, humidity, dew and evaporation label strips do not read Day, so they
                // are not raised here. The temperature and wind strips do read it, so they are.
                RaisePropertyChanged(nameof(PaintTemperaturUnitsCommand));
                RaisePropertyChanged(nameof(PaintTemperaturCommand));
                RaisePropertyChanged(nameof(PaintRainCommand));
                RaisePropertyChanged(nameof(PaintHumidityCommand));
                RaisePropertyChanged(nameof(Gusts));
                RaisePropertyChanged(nameof(PaintWindUnitsCommand));
                RaisePropertyChanged(nameof(PaintWindCommand));
                RaisePropertyChanged(nameof(PaintDewCommand));
                RaisePropertyChanged(nameof(PaintEvaporationCommand));
                RaisePropertyChanged(nameof(PrognoseDate));
                RaisePropertyChanged(nameof(DayChangeTabbedCommand));
                RaisePropertyChanged(nameof(Day));
            }
        }


        private List<Models.Forecast.Data> _tableForecasts;

        private AppServices.Theme _appTheme;

        private WeatherDetailViewType _showType;

        /// <summary>
        /// The hourly entries for the tables. The setter raises notifications for the four table
        /// paint commands. For today, SetData gives it the entries from the current hour on, which
        /// can differ from Day.Forecast after the UTC cut.
        /// </summary>
        public List<Models.Forecast.Data> TableForecasts
        {
            get => _tableForecasts;
            set
            {
                if (Equals(_tableForecasts, value))
                {
                    return;
                }

                _tableForecasts = value;
                RaisePropertyChanged(nameof(PaintTemperaturTableCommand));
                RaisePropertyChanged(nameof(PaintRainTableCommand));
                RaisePropertyChanged(nameof(PaintWindTableCommand));
                RaisePropertyChanged(nameof(PaintDewTableCommand));
                RaisePropertyChanged(nameof(TableForecasts));
            }
        }

        /// <summary>
        /// Graph or table view. It is read from Settings whenever the view appears and written by
        /// the two switch commands.
        /// </summary>
        public WeatherDetailViewType ShowType
        {
            get => _showType;
            set
            {
                if (_showType == value)
                {
                    return;
                }

                _showType = value;
                RaisePropertyChanged(nameof(ShowType));
            }
        }

        private double _itemWidth;

        /// <summary>
        /// Width of one chart column in device-independent units, set by MeasureWidth together with
        /// ItemListWidth.
        /// </summary>
        public double ItemWidth
        {
            get => _itemWidth;
            set
            {
                if (_itemWidth == value)
                {
                    return;
                }

                _itemWidth = value;
                RaisePropertyChanged(nameof(ItemWidth));
            }
        }

        private double _buttonWidth;

        public double ButtonWidth
        {
            get => _buttonWidth;
            set
            {
                if (_buttonWidth == value)
                {
                    return;
                }

                _buttonWidth = value;
                RaisePropertyChanged(nameof(ButtonWidth));
            }
        }

        private double _itemListWidth;

        public double ItemListWidth
        {
            get => _itemListWidth;
            set
            {
                if (_itemListWidth == value)
                {
                    return;
                }

                _itemListWidth = value;
                RaisePropertyChanged(nameof(ItemListWidth));
            }
        }

        private string _moonPhase;

        /// <summary>
        /// The string properties compare ordinally, so only a change in characters raises a
        /// notification.
        /// </summary>
        public string MoonPhase
        {
            get => _moonPhase;
            set
            {
                if (string.Equals(_moonPhase, value, StringComparison.Ordinal))
                {
                    return;
                }

                _moonPhase = value;
                RaisePropertyChanged(nameof(MoonPhase));
            }
        }

        private string _sunshine;

        public string Sunshine
        {
            get => _sunshine;
            set
            {
                if (string.Equals(_sunshine, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sunshine = value;
                RaisePropertyChanged(nameof(Sunshine));
            }
        }

        private string _groundFrost;

        /// <summary>
        /// SetData sets this to the localized text for key "JA" when AllDay.SoilFrost is true and
        /// for "NEIN" otherwise.
        /// </summary>
        public string Bodenfrost
        {
            get => _groundFrost;
            set
            {
                if (string.Equals(_groundFrost, value, StringComparison.Ordinal))
                {
                    return;
                }

                _groundFrost = value;
                RaisePropertyChanged(nameof(Bodenfrost));
            }
        }

        private string _maxTemperature;

        public string MaxTemperature
        {
            get => _maxTemperature;
            set
            {
                if (string.Equals(_maxTemperature, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxTemperature = value;
                RaisePropertyChanged(nameof(MaxTemperature));
            }
        }

        private string _minTemperature;

        public string MinTemperature
        {
            get => _minTemperature;
            set
            {
                if (string.Equals(_minTemperature, value, StringComparison.Ordinal))
                {
                    return;
                }

                _minTemperature = value;
                RaisePropertyChanged(nameof(MinTemperature));
            }
        }

        private Point _scrollPosition;

        public Point ScrollPosition
        {
            get => _scrollPosition;
            set
            {
                if (_scrollPosition == value)
                {
                    return;
                }

                _scrollPosition = value;
                RaisePropertyChanged(nameof(ScrollPosition));
            }
        }

        private int _todayCutHourUtc;

        /// <summary>
        /// The UTC hour after which today's chart keeps entries from that UTC hour on, instead of
        /// from the current local hour; the default is 15. The setter also raises a notification
        /// for DayChangeTabbedCommand.
        /// </summary>
        public int TodayCutHourUtc
        {
            get => _todayCutHourUtc;
            set
            {
                if (_todayCutHourUtc == value)
                {
                    return;
                }

                _todayCutHourUtc = value;
                RaisePropertyChanged(nameof(DayChangeTabbedCommand));
                RaisePropertyChanged(nameof(TodayCutHourUtc));
            }
        }

        /// <summary>
        /// Null while no forecast is loaded.
        /// </summary>
        public string CurrentLocationCity => _forecast?.Name;

        /// <summary>
        /// With a country code, the text is AdminName followed by the code in parentheses, such as
        /// "A (B)". Without one it is AdminName alone, or null when no forecast is loaded.
        /// </summary>
        public string CurrentLocationState =>
            string.IsNullOrWhiteSpace(_forecast?.CountryCode)
                ? _forecast?.AdminName
                : _forecast.AdminName + " (" + _forecast.CountryCode + ")";

        public string CurrentLocationCountry => _forecast.CountryCode;

        /// <summary>
        /// Empty while no day is shown; otherwise the day's Date formatted with the "ddd. dd MMM"
        /// pattern of the current culture.
        /// </summary>
        public string PrognoseDate => Day == null ? "" : $"{Day.Date:ddd. dd MMM}";

        private string _windGustsHead;

        /// <summary>
        /// SetData fills this from the localized format for key "Böen / Max", inserting the rounded
        /// maximum gust and the wind unit.
        /// </summary>
        public string WindGustsHead
        {
            get => _windGustsHead;
            set
            {
                if (string.Equals(_windGustsHead, value, StringComparison.Ordinal))
                {
                    return;
                }

                _windGustsHead = value;
                RaisePropertyChanged(nameof(WindGustsHead));
            }
        }

        private double _colWidth;

        public double ColWidth
        {
            get => _colWidth;
            set
            {
                if (_colWidth == value)
                {
                    return;
                }

                _colWidth = value;
                RaisePropertyChanged(nameof(ColWidth));
            }
        }

        private double _gridWidth;

        public double GridWidth
        {
            get => _gridWidth;
            set
            {
                if (_gridWidth == value)
                {
                    return;
                }

                _gridWidth = value;
                RaisePropertyChanged(nameof(GridWidth));
            }
        }

        private ObservableCollection<SegmentedItem> _segmentsSource;

        /// <summary>
        /// The day tabs. SetSegments replaces the whole collection on the main thread.
        /// </summary>
        public ObservableCollection<SegmentedItem> SegmentsSource
        {
            get => _segmentsSource;
            set
            {
                if (Equals(_segmentsSource, value))
                {
                    return;
                }

                _segmentsSource = value;
                RaisePropertyChanged(nameof(DayChangeTabbedCommand));
                RaisePropertyChanged(nameof(SegmentsSource));
            }
        }

        private ICommand _dayChangeTabbedCommand;

        /// <summary>
        /// Moves the selection to the tapped tab and reloads the page for the day at that tab's
        /// Index in _forecast.Days. Index equals the position in that list because SetSegments
        /// numbers the tabs in list order.
        /// </summary>
        public ICommand DayChangeTabbedCommand => _dayChangeTabbedCommand ??= new Command(item =>
        {
            var selection = SegmentsSource.FirstOrDefault(s => s.IsSelected);
            if (selection != null)
            {
                selection.IsSelected = false;
            }

            var tapped = (SegmentedItem) item;
            tapped.IsSelected = true;
            Day tappedDay = _forecast.Days[tapped.Index];
            // A one-entry dictionary keeps the current forecast and makes tappedDay.Date the
            // selected day. SetData then finds the day by that exact Date.
            SetData(new Dictionary<DateTime, Forecast>
            {
                {tappedDay.Date, _forecast}
            });
        });

        private ICommand _refreshCommand;

        /// <summary>
        /// Forces a repository update without setting IsDataRefreshing. The result arrives through
        /// the ForecastUpdate message.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??= new Command(() => { UpdateData(true, false); });

        private ICommand _searchTappedCommand;

        public ICommand SearchTappedCommand => _searchTappedCommand ??= new Command(async () =>
        {
            await CoreMethods.PushPageModel<SearchPageModel>(true);
        });

        ICommand _switchToGraphTapped;
        /// <summary>
        /// Stores the choice in Settings so that the next ViewIsAppearing, which reads
        /// Settings.ShowType, keeps it, and updates ShowType immediately.
        /// </summary>
        public ICommand SwitchToGraphTapped => _switchToGraphTapped ??= new Command(() =>
        {
            var v = WeatherDetailViewType.Graph;
            Settings.ShowType = v;
            ShowType = v;
        });

        ICommand _switchToTableTapped;
        public ICommand SwitchToTableTapped => _switchToTableTapped ??= new Command(() =>
        {
            var v = WeatherDetailViewType.Table;
            Settings.ShowType = v;
            ShowType = v;
        });

        private ICommand _addFavoriteTappedCommand;
        /// <summary>
        /// Saves the shown location's name, region, country code and coordinates as a favourite. It
        /// then shows a popup with the first message key when AddFavorite returns true and the
        /// second otherwise. Nothing happens while no forecast is loaded.
        /// </summary>
        public ICommand AddFavoriteTappedCommand => _addFavoriteTappedCommand ??= new Command(() =>
        {
            if (_forecast == null)
            {
                return;
            }

            var location = new WeatherLocation
            {
                Name = _forecast.Name,
                AdminName = _forecast.AdminName,
                CountryCode = _forecast.CountryCode,
                Longitude = _forecast.Longitude,
                Latitude = _forecast.Latitude
            };
            var msg = Repository.AddFavorite(location, true) ? Lang.GetString("Standort wurde den Favoriten hinzugefügt.") : Lang.GetString("Standort konnten den Favoriten nicht hinzugefügt werden.");
            ShowSimplePopUp(msg, Lang.GetString("Okay"), Lang.GetString("Standorte"));
        });

        /// <summary>
        /// Restores the view type, rebuilds the tabs after a theme change, subscribes to messages,
        /// and reloads the data unless Init loaded it just before.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            ShowType = Settings.ShowType;
            // no changes are required to these states when the theme hasn't changed
            if (App.AppTheme != _appTheme)
            {
                SetSegments();
                _appTheme = App.AppTheme;
            }

            InitMessages(true);
            // When Init has just built the page from passed data, this appearance skips the reload
            // and sets the flag again, so later appearances reload from the repository.
            if (_setData)
            {
                SetData();
                SetSegments();
            }
            else
            {
                _setData = true;
            }
        }

        /// <summary>
        /// Removes the message subscriptions and records the current theme. ViewIsAppearing then
        /// rebuilds the tabs only if the theme changes while the page is away.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            InitMessages(false);
            _appTheme = App.AppTheme;
            base.ViewIsDisappearing(sender, e);
        }

        /// <summary>
        /// Starts a repository update unless one is already running. IsBusy is cleared only by the
        /// ForecastUpdate handler in this class, which also reloads the page.
        /// </summary>
        private void UpdateData(bool forceUpdate, bool isDataRefreshing)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            IsDataRefreshing = isDataRefreshing;
            Repository.UpdateForecast(forceUpdate, false);
            Repository.UpdateStormWarnings(forceUpdate);
        }

        /// <summary>
        /// Adds or removes the four message subscriptions. Each Unsubscribe call uses the same
        /// message name and type arguments as its Subscribe call so that MessagingCenter can match
        /// them.
        /// </summary>
        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                // A finished repository update clears the busy flags and reloads the forecast and
                // the tabs.
                MessagingCenter.Subscribe<Repository, bool>(this, "ForecastUpdate", (sender, status) =>
                {
                    IsBusy = false;
                    IsRefreshing = false;
                    IsDataRefreshing = false;
                    SetData();
                    SetSegments();
                });
                MessagingCenter.Subscribe<App>(this, "RefreshData", (sender) =>
                {
                    SetData();
                    SetSegments();
                });
                // An orientation change only recomputes the column widths for the new screen
                // width.
                MessagingCenter.Subscribe<DeviceOrientationChangeMessage>(this,
                    DeviceOrientationChangeMessage.MessageId, (message) =>
                    {
                        MeasureWidth();
                    });
                MessagingCenter.Subscribe<App, Theme>(this, "DarkModeUpdate", (sender, data) =>
                {
                    // set state tracking key so when the view appears again we don't reset the data unless there was a change
                    _appTheme = App.AppTheme;
                    SetSegments();
                });
            }
            else
            {
                MessagingCenter.Unsubscribe<Repository, bool>(this, "ForecastUpdate");
                MessagingCenter.Unsubscribe<App>(this, "RefreshData");
                MessagingCenter.Unsubscribe<DeviceOrientationChangeMessage>(this,
                    DeviceOrientationChangeMessage.MessageId);
                MessagingCenter.Unsubscribe<App, Theme>(this, "DarkModeUpdate");
            }
        }

        /// <summary>
        /// Loads a forecast and a day and publishes everything the page shows. With dict it takes
        /// the first entry; without it, it asks the repository and keeps the shown day. Today's
        /// data is trimmed, and all bound properties are set on the main thread. Any exception
        /// resets the forecast, Day and two texts.
        /// </summary>
        private void SetData(Dictionary<DateTime, Forecast> dict = null)
        {
            try
            {
                if (dict != null)
                {
                    var firstEntry = dict.FirstOrDefault();
                    _forecast = firstEntry.Value;
                    _selectedDay = firstEntry.Key;
                }
                else
                {
                    // The repository result replaces _forecast when it is null, which clears it,
                    // or when its DateTime is earlier than now plus
                    // Settings.ForecastUpdateInterval minutes. Otherwise the previous forecast
                    // stays.
                    var res = Repository.GetForecast();
                    if (res == null || res.DateTime < DateTime.Now.AddMinutes(Classes.Settings.ForecastUpdateInterval))
                    {
                        _forecast = res?.Value;
                    }

                    // Keeps the currently shown day across refreshes; before any day is shown,
                    // this is today's date.
                    _selectedDay = Day?.Date ?? DateTime.Now.Date;
                }

                if (_forecast?.Days == null)
                {
                    return;
                }

                var now = DateTime.Now;
                // A requested day that lies before today is moved to today. The lookup below
                // compares Date values exactly, so it then finds today's day.
                if (_selectedDay.Date < now.Date)
                {
                    _selectedDay = now.Date;
                }

                // DateTime equality includes the time of day, so a day is found only when its Date
                // equals _selectedDay exactly. With no match, nothing on the page changes.
                var day = _forecast.Days.FirstOrDefault(d => d.Date == _selectedDay);
                if (day == null)
                {
                    return;
                }

                // For today, the list that replaces day.Forecast and the AllDay values written
                // below belong to the day object inside _forecast.Days. Later SetData calls on the
                // same forecast therefore start from these trimmed values.
                double maxGusts;
                if (day.Date == now.Date.Date)
                {
                    // fcast holds the entries of a clone of the day from the current hour on. It
                    // feeds today's sunshine sum, soil frost flag, maximum gust and table.
                    var fcast = ((Day) day.Clone()).Forecast.Where(f => f.Time.Hour >= now.Hour).ToList();
                    // These values are written to the stored day's AllDay, so the summary covers
                    // only the remaining hours. With entries from 14:00 on, sunshine is the sum of
                    // their Sun values, and soil frost is true if any of them reports it.
                    day.AllDay.Sun = fcast.Sum(d => d.Sun);
                    day.AllDay.SoilFrost = fcast.FirstOrDefault(d => d.Temperature.SoilFrost) != null;
                    // The nullable Max skips null gusts and returns null when no entries remain,
                    // which GetValueOrDefault turns into 0.
                    maxGusts = Math.Round(fcast.Max(f => f.Wind.GustsVal).GetValueOrDefault());
                    // After TodayCutHourUtc in UTC, today's chart keeps only entries at or after
                    // that hour of the current UTC day. Before that it keeps entries from the
                    // current local hour onward. With the default cut of 15, a check at 16:xx UTC
                    // keeps the 15:00 UTC entry and later ones.
                    day.Forecast = now.ToUniversalTime().Hour > TodayCutHourUtc ?
                        day.Forecast.Where(f => f.TimeUtc >= now.ToUniversalTime().Date.AddHours(TodayCutHourUtc)).ToList() :
                        day.Forecast.Where(f => f.Time.Hour >= now.Hour).ToList();
                    // Posted to the main thread ahead of the block below, which reads
                    // TableForecasts.Count for the table heights.
                    Device.BeginInvokeOnMainThread(() => { TableForecasts = fcast; });
                }
                else
                {
                    // For other days the table gets the full list, and here Max applies
                    // GetValueOrDefault to each entry, so a null gust counts as 0.
                    maxGusts = Math.Round(day.Forecast.Max(f => f.Wind.GustsVal.GetValueOrDefault()));
                    Device.BeginInvokeOnMainThread(() => { TableForecasts = day.Forecast; });
                }

                // All bound properties change on the main thread. Day is assigned before MoonPhase
                // and MeasureWidth, which both read Day.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Bodenfrost = day.AllDay.SoilFrost ? Lang.GetString("JA") : Lang.GetString("NEIN");
                    WindGustsHead = string.Format(Lang.GetString("Böen / Max"), $"{maxGusts} {day.AllDay.Wind.WindUnitText}");
                    Sunshine = string.Format(Lang.GetString("Sonnenscheindauer:"), day.AllDay.SunText);
                    MaxTemperature = day.AllDay.MaxTemp;
                    MinTemperature = day.AllDay.MinTemp;
                    Day = day;
                    // Heights are in device-independent units, so 10 table rows give 450 for each
                    // table.
                    TempTableHeight = TableForecasts.Count * _temperatureTableRowHeight;
                    RainTableHeight = TableForecasts.Count * _rainTableRowHeight;
                    WindTableHeight = TableForecasts.Count * _windTableRowHeight;
                    DewTableHeight = TableForecasts.Count * _dewTableRowHeight;
                    MoonPhase = !string.IsNullOrEmpty(Day?.Astro?.DailyPhase?.Name)
                        ? string.Format(Lang.GetString("Mondphase:"), Day.Astro.DailyPhase.Name)
                        : "";
                    MeasureWidth();
                });
            }
            catch (Exception)
            {
                // On any exception the page falls back to an empty state: no forecast, no day, and
                // empty moon phase and sunshine texts.
                _forecast = null;
                Day = null;
                MoonPhase = "";
                Sunshine = "";
            }
        }

        /// <summary>
        /// Builds one tab per forecast day, marks the tab of the shown day, and publishes the list
        /// with a computed button width. Today's tab uses the localized key "Heute" and the others
        /// the abbreviated weekday. Any exception leaves the tabs unchanged.
        /// </summary>
        private void SetSegments()
        {
            try
            {
                if (_forecast?.Days == null)
                {
                    return;
                }

                var options = new List<SegmentedItem>();
                var i = -1;
                foreach (var d in _forecast.Days)
                {
                    i++;
                    // Compares calendar dates only, so any day whose Date falls on today gets the
                    // "Heute" text whatever its time part.
                    options.Add(d.Date.Date != DateTime.Now.Date
                        ? new SegmentedItem
                        {
                            Date = $"{d.Date:ddd}", Index = i, IsSelected = false
                        }
                        : new SegmentedItem
                        {
                            Date = Lang.GetString("Heute") ?? "",
                            Index = i, IsSelected = false
                        });
                }

                // Finds the shown day with the same exact Date comparison SetData uses.
                var shownDay = _forecast.Days.FirstOrDefault(d => d.Date == _selectedDay);
                // The tab of the shown day is preselected. If no day matches _selectedDay, IndexOf
                // returns -1, the indexing throws, and the catch leaves the tabs unchanged.
                options[_forecast.Days.IndexOf(shownDay)].IsSelected = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    var displayInfo = DeviceDisplay.MainDisplayInfo;
                    // Screen width in device-independent units minus 15; a 1080 px screen at
                    // density 3 gives 345.
                    var screenWidth = displayInfo.Width / displayInfo.Density - 15; // list padding
                    // One unit per tab plus one more is subtracted before dividing, so 7 tabs on
                    // 345 get (345 − 7 − 1) / 7 ≈ 48.1 each.
                    ButtonWidth = (screenWidth - options.Count - 1) / options.Count;
                    SegmentsSource = new ObservableCollection<SegmentedItem>(options);
                });
            }
            catch (Exception)
            {
                // skip
            }
        }

        /// <summary>
        /// Sizes the chart columns from the screen width. Each entry gets an equal share but at
        /// least 50 units, and the list width is the column width times the entry count.
        /// </summary>
        private void MeasureWidth()
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var screenWidth = displayInfo.Width / displayInfo.Density;
            int count = Day.Forecast.Count;
            // On a 360-unit screen, 24 entries would get 15 each, so ItemWidth becomes 50 and
            // ItemListWidth 1200, wider than the screen. Six entries get 60 each and fill exactly
            // 360.
            var pointWidth= screenWidth / count;
            ItemWidth = Math.Max(pointWidth, 50);
            ItemListWidth = ItemWidth * count;
        }
    }
}
