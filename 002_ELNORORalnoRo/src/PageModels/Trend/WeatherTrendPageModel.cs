/*
 * Turns a multi-model weather forecast into five SkiaSharp line charts: temperature,
 * precipitation, sea-level pressure, wind speed and gusts. It also holds the page's location
 * labels and its refresh and navigation commands. SetData reads the cached forecast from the
 * repository, filters its weather models and assigns XlForecast, whose setter raises change
 * notices for the five paint commands. Each paint command first calls a Get…Dates method to merge
 * every model's timestamps inside a window starting one hour ago into one sorted list, then the
 * matching Get…Values method to line each model's values up against that list and widen the axis
 * range. Refreshes go out through UpdateData and come back as MessagingCenter messages, and IsBusy
 * blocks overlapping requests until the XlForecastUpdate message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using FENRATRA.Weather.Models;
using ELNORO.RalnoRo.Behaviors;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.XlForecast;
using Layout = ELNORO.RalnoRo.Classes.Layout;

namespace ELNORO.RalnoRo.PageModels.Trend
{
    /// <summary>
    /// Page model for the weather trend page. Each chart is drawn by a lazily created Command that
    /// takes a SurfaceEventArgsWithParameter and paints onto the canvas that argument carries.
    /// </summary>
    public class WeatherTrendPageModel : BasePageModel
    {
        /// <summary>
        /// Temperature axis extremes. PaintTemperatureCommand presets them to 20 and 0, and
        /// GetTemperatureValues only widens them, so the maximum handed to the axis rounding is
        /// never below 20 and the minimum never above 0.
        /// </summary>
        private double _maxTemperatureValue;
        private double _minTemperatureValue;
        /// <summary>
        /// Precipitation extremes, reset to 10 and 0 on each precipitation paint and widened by
        /// GetPrecipitationValues.
        /// </summary>
        private double _maxPrecipitationValue;
        private double _minPrecipitationValue;
        /// <summary>
        /// Sea-level pressure extremes, reset to 1020 and 1000 on each pressure paint, so the
        /// pressure axis spans at least that band before rounding.
        /// </summary>
        private double _maxPressureMslValue;
        private double _minPressureMslValue;

        /// <summary>
        /// Raw pixel margin, not scaled by density. Half of it (30) sits above the top grid line,
        /// and the whole 60 is taken off the height left for the diagram, together with the date
        /// strip.
        /// </summary>
        private readonly double _verticalSpace = 60;
        /// <summary>
        /// Raw horizontal pixel margin. All 20 pixels are taken off the plot width, and 10 of them
        /// shift the first date tick and every data point to the right of leftOffset.
        /// </summary>
        private readonly double _horizontalSpace = 20;
        /// <summary>
        /// Height of the date label strip in density-independent units. The painters multiply it by
        /// the display density, so at density 3 the strip is 36 pixels.
        /// </summary>
        private readonly double _datesHeight = 12;

        /// <summary>
        ///     PaintCommand
        /// </summary>
        private ICommand _paintTemperatureCommand;
        /// <summary>
        ///     PaintCommand
        /// </summary>
        private ICommand _paintPrecipitationCommand;
        /// <summary>
        ///     PaintCommand
        /// </summary>
        private ICommand _paintPressureCommand;
        /// <summary>
        ///     PaintCommand
        /// </summary>
        private ICommand _paintWindCommand;
        /// <summary>
        ///     PaintCommand
        /// </summary>
        private ICommand _paintGustCommand;
        /// <summary>
        ///     CurrentLocationCity
        /// </summary>
        private string _currentLocationCity;
        /// <summary>
        ///     CurrentLocationState
        /// </summary>
        private string _currentLocationState;
        /// <summary>
        ///     XlForecast
        /// </summary>
        private XlForecast _xlForecast;
        /// <summary>
        ///     RefreshCommand
        /// </summary>
        private ICommand _refreshCommand;
        /// <summary>
        ///     InfoTappedCommand
        /// </summary>
        private ICommand _infoTappedCommand;
        /// <summary>
        ///     SettingsTappedCommand
        /// </summary>
        private ICommand _settingsTappedCommand;
        /// <summary>
        ///     WindSpeedHead
        /// </summary>
        private string _windSpeedHead;
        /// <summary>
        ///     WindGustsHead
        /// </summary>
        private string _windGustsHead;

        /// <summary>
        ///     PaintCommand
        /// </summary>
        public ICommand PaintTemperatureCommand
        {
            get
            {
                // Created once on first read and then cached. The lambda reads XlForecast and the
                // range fields when it runs, not when it is built, so it always paints the data
                // current at paint time.
                return _paintTemperatureCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
                {
                    // Without a forecast the handler returns before Clear, leaving whatever the
                    // canvas already held.
                    if (XlForecast?.WeatherModels == null) return;

                    // Info gives the surface size in pixels, and every coordinate below is
                    // computed from its Width and Height.
                    var info = args.EventArgs.Info;
                    var canvas = args.EventArgs.Surface.Canvas;

                    var density = (float)DeviceDisplay.MainDisplayInfo.Density;

                    // Each paint redraws everything from scratch, so the canvas is cleared before
                    // the grid, ticks and series are drawn.
                    canvas.Clear();

                    var datesHeight = _datesHeight * density;
                    // Example: Height 600 at density 2 gives a 24-pixel date strip and a diagram
                    // height of 600 - 60 - 24 = 516.
                    var diagramHeight = info.Height - _verticalSpace - datesHeight;

                    // Max and min values
                    _maxTemperatureValue = 20;
                    // The reset must come before GetTemperatureValues, which only raises the max
                    // and lowers the min. Without it, a value from an earlier paint would keep
                    // stretching the axis.
                    _minTemperatureValue = 0;
                    var dates = GetTemperatureDates();
                    // Values are built against the merged date list. Every non-empty series
                    // therefore has exactly dates.Count entries, one per slot, with null where the
                    // model has no value.
                    var valuesSerie = GetTemperatureValues(dates);

                    // Get maxy value and miny
                    double maxy = Helper.GetModValue((int)_maxTemperatureValue, 5, Helper.Direction.Up);
                    // miny stays 0 unless some model reports a sub-zero temperature, so the scale
                    // normally starts at zero. Only in that case is the minimum passed through
                    // GetModValue with step 5 and Direction.Down.
                    int miny = 0;
                    if (_minTemperatureValue < 0) miny = (int)Helper.GetModValue(_minTemperatureValue, 5, Helper.Direction.Down);
                    // End get ranges for temp

                    // Calc delta between maxy and miny
                    double deltay = maxy - miny;

                    // diagram height
                    double dimy = diagramHeight;

                    // Calc height step of 5 degrees
                    double stepy = deltay / 5;
                    // Calc step height for lines
                    double stepHeight = dimy / stepy;

                    // Create path for background lines
                    using SKPath backgroundPath = new SKPath();

                    // bounds receives the measured size of the top axis label, which is maxy
                    // printed with default number formatting.
                    SKRect bounds = new SKRect();

                    using (SKPaint paintTemp = new SKPaint())
                    {
                        paintTemp.IsAntialias = true;
                        paintTemp.Style = SKPaintStyle.Fill;
                        // Label text is 10 units scaled by density, so on density 2 it is 20
                        // pixels. The real labels drawn at the end use the same size.
                        paintTemp.TextSize = 10 * density;

                        // The measured width decides where the plot begins. leftOffset is this
                        // width plus 20, which leaves 10 pixels before labels drawn at x = 10 and
                        // 10 pixels after a label as wide as this one.
                        paintTemp.MeasureText(string.Format("{0}", maxy), ref bounds);
                    }

                    //Расчет отступа для вывода значений (сделал по максимальному значеннию)
                    int leftOffset = (int)bounds.Width + 20;

                    // Draws one horizontal grid line per 5-degree mark, from the bottom (stepy =
                    // number of intervals) up to y = 30 at stepy = 0. Example: maxy 25 and miny -5
                    // give deltay 30 and stepy 6; with dimy 516, stepHeight is 86, so lines fall
                    // at 546, 460, …, 30. The loop counts stepy down to -1, which is why it is
                    // recomputed before the labels.
                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy + _verticalSpace / 2;

                        backgroundPath.MoveTo(leftOffset, (int)y);
                        // Grid lines run from the plot's left edge to the full canvas width. The
                        // right margin from _horizontalSpace applies only to ticks and points.
                        backgroundPath.LineTo(info.Width, (int)y);

                        stepy--;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        // The colour comes from the application resource SeparatorColor. The cast
                        // needs that key to hold a Xamarin.Forms Color, which is turned into a hex
                        // string for SKColor.Parse.
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;

                        canvas.DrawPath(backgroundPath, paintLine);
                    }
                    // Compute dates lines and points
                    double gap = (info.Width - _horizontalSpace - leftOffset) / (dates.Count);
                    // gap spaces the date ticks evenly across the plot width; with Width 1000,
                    // leftOffset 40 and 48 dates each slot is (1000 - 20 - 40) / 48 ≈ 19.6 pixels.
                    // All ticks and dividers go into this one path and are stroked once after the
                    // loop.
                    using var datePath = new SKPath();
                    int ind = 0;
                    // lastDay holds the day-of-month of the last tick, with 0 meaning none seen yet,
                    // which works because Day is never 0. A change of day draws a full-height
                    // divider instead of a short tick.
                    int lastDay = 0;
                    // lastWidth stores the x position at which the last date label was drawn.
                    // While it is 0, the first label only has to clear its own width plus 20.
                    var lastWidth = 0f;


                    foreach (var date in dates)
                    {
                        // Tick ind sits at the left edge of its slot, ind * gap + 10 pixels to the
                        // right of leftOffset, so the first tick is at leftOffset + 10.
                        var cx = (float)(ind * gap + _horizontalSpace / 2) + leftOffset;
                        // Every tick starts at the top of the date strip and rises. An ordinary
                        // tick is _verticalSpace / 6 = 10 pixels tall.
                        datePath.MoveTo(cx, (float)(info.Height - datesHeight));

                        // Paint date if day changes
                        if (lastDay == 0)
                        {
                            // The first date only records its day and gets a short tick, so no
                            // label is printed for the day the chart starts in.
                            lastDay = date.Day;
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }
                        else if (date.Day != lastDay)
                        {
                            using (SKPaint paintText = new SKPaint())
                            {
                                paintText.IsAntialias = true;
                                paintText.Style = SKPaintStyle.Fill;
                                paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                                paintText.TextSize = 10 * density;
                                paintText.TextAlign = SKTextAlign.Center;

                                // dd.MM. renders day and month with trailing dots, e.g. 5 March
                                // becomes 05.03. The text is centred on the divider, and its
                                // baseline sits at the canvas bottom, inside the date strip.
                                var dateText = $"{date:dd.MM.}";
                                var dateStringSKRect = new SKRect();
                                paintText.MeasureText(dateText, ref dateStringSKRect);

                                // A label is drawn only if its width plus 20 still fits between
                                // the previous label's x and this divider, and never for the last
                                // date. Example: with the previous label at x 300 and a width of
                                // 40, a new one needs cx above 360. Otherwise the divider is drawn
                                // without a label and lastWidth is unchanged.
                                if (dateStringSKRect.Width + lastWidth + 20 < cx && date != dates.LastOrDefault())
                                {
                                    canvas.DrawText(dateText, cx, info.Height, paintText);
                                    // Only drawn labels move lastWidth, so a skipped label does
                                    // not push the next one further right.
                                    lastWidth = cx;
                                }
                            }

                            // Where the day changes, the tick becomes a full-height divider up to
                            // y = 30, the top grid line, whether or not a label fit.
                            datePath.LineTo(cx, (float)(0 + _verticalSpace / 2)); //some offset for drawing
                            // lastDay follows every day change, labelled or not.
                            lastDay = date.Day;
                        }
                        else
                        {
                            // Hours within the same day keep the short 10-pixel tick.
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }

                        // ind counts every date, so a tick's position depends only on its index in
                        // the merged list, not on the time between entries. A two-hour step takes
                        // one slot, just like a one-hour step.
                        ind++;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;


                        canvas.DrawPath(datePath, paintLine);
                    }

                    // Compute points in canvas and draw
                    foreach (var serie in valuesSerie)
                    {
                        // A model with no temperature data still produces a series, but an empty
                        // one, and it is skipped here before stepx is computed.
                        var cnt = (float)serie.Values.Count;
                        if (cnt == 0) continue;


                        // When cnt equals dates.Count, stepx equals gap, so each point shares a
                        // slot with a date tick.
                        var stepx = (info.Width - _horizontalSpace - leftOffset) / cnt;
                        using var path = new SKPath();
                        // pnt is the 1-based slot number of the current pair. It advances on every
                        // pair, including skipped nulls, so points keep their time position.
                        int pnt = 1;
                        bool fpnt = false;

                        foreach (var pair in serie.Values)
                        {
                            double vaty;
                            // When the integer part of deltay is 0, every pair, null or not, is
                            // placed at mid-height. Otherwise null pairs are skipped.
                            if ((int)deltay != 0)
                            {
                                if (!pair.Value.HasValue)
                                {
                                    // A skipped null leaves no point, and the next valued point is
                                    // joined to the previous one with LineTo. A gap inside a
                                    // series therefore appears as a straight segment across the
                                    // missing slots.
                                    pnt++;
                                    continue;
                                }
                                // Maps a value to a pixel row, with larger values higher. Example:
                                // dimy 516, deltay 30, miny -5 and a value of 10 give 516 - 17.2 *
                                // 15 = 258, plus 30 for the top margin, so y = 288. A value equal
                                // to maxy lands on the top grid line at 30.
                                vaty = dimy - dimy / deltay * (pair.Value.Value - miny) + _verticalSpace / 2;
                            }
                            else
                            {
                                // All values equals
                                vaty = (dimy) / 2;
                            }

                            // Points sit at the centre of their slot. For pnt = ind + 1 this is
                            // ind * stepx + stepx / 2 + 10 + leftOffset, half a slot right of the
                            // tick for the same date. Example: stepx 20, leftOffset 40 and pnt 1
                            // give x = 60, while the first tick is at 50.
                            var vatx = stepx * pnt - stepx / 2 + _horizontalSpace / 2 + leftOffset;

                            if (!fpnt)
                            {
                                // The first drawn point starts at its own slot's x, so a series
                                // that begins with gaps starts at its true time.
                                path.MoveTo((int)vatx, (int)vaty);
                                fpnt = true;
                            }
                            else
                            {
                                // Coordinates are truncated to whole pixels before they go into
                                // the path.
                                path.LineTo((int)vatx, (int)vaty);
                            }
                            pnt++;
                        }

                        // serie.Color is the hex string Layout.GetColorForModelType returned for
                        // the model type. Every chart in this class picks series colours the same
                        // way.
                        using var paint = new SKPaint
                        {
                            IsAntialias = true,
                            Style = SKPaintStyle.Stroke,
                            Color = SKColor.Parse(serie.Color),
                            StrokeWidth = 2,
                            StrokeCap = SKStrokeCap.Butt
                        };

                        // Series are drawn after the grid and ticks, so they sit on top. Later
                        // models in the list cover earlier ones where lines cross.
                        canvas.DrawPath(path, paint);
                    }

                    // Draw value texts
                    stepy = deltay / 5;
                    // The grid loop left stepy at -1, so the count and row height are computed
                    // again from deltay for the labels.
                    stepHeight = dimy / stepy;
                    while (stepy > -1)
                    {
                        // Labels use the same rows as the grid lines, from y = 30 at stepy = 0
                        // downward.
                        double y = stepHeight * stepy;
                        y += _verticalSpace / 2;

                        using (SKPaint paintText = new SKPaint())
                        {
                            paintText.IsAntialias = true;
                            paintText.Style = SKPaintStyle.Fill;
                            // Axis labels take GraphLegendColor from the application resources,
                            // the same colour as the date labels.
                            paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                            paintText.TextSize = 10 * density;

                            // The label for row stepy is maxy minus 5 per interval. With maxy 25,
                            // the bottom row at stepy 6 reads 25 - 30 = -5 and the top row reads
                            // 25.
                            var valueText = $"{maxy - 5 * stepy}";
                            var valueStringSKRect = new SKRect();
                            paintText.MeasureText(valueText, ref valueStringSKRect);

                            // Text starts at x = 10, left of leftOffset. Adding half the measured
                            // text height to the baseline centres the text vertically on its grid
                            // line.
                            canvas.DrawText(valueText, 10, (int)y + valueStringSKRect.Height / 2, paintText);
                        }

                        // Counts down to -1, so the label at stepy = 0, which shows maxy, is drawn
                        // last.
                        stepy--;
                    }
                });
            }
        }

        /// <summary>
        ///     PaintCommand
        /// </summary>
        public ICommand PaintPrecipitationCommand
        {
            get
            {
                // Same drawing scheme as the temperature chart, scaled for precipitation with grid
                // lines every 2 units and a zero-based minimum unless a value below 0 appears.
                return _paintPrecipitationCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
                {
                    if (XlForecast?.WeatherModels == null) return;

                    var info = args.EventArgs.Info;
                    var canvas = args.EventArgs.Surface.Canvas;

                    var density = (float)DeviceDisplay.MainDisplayInfo.Density;

                    canvas.Clear();


                    var datesHeight = _datesHeight * density;
                    var diagramHeight = info.Height - _verticalSpace - datesHeight;

                    // Max and min values
                    _maxPrecipitationValue = 10;
                    // Reset before GetPrecipitationValues, so the precipitation axis reaches at
                    // least 10 before rounding, even on a dry forecast.
                    _minPrecipitationValue = 0;
                    var dates = GetPrecipitationDates();
                    var valuesSerie = GetPrecipitationValues(dates);

                    // Get maxy value and miny
                    double maxy = Helper.GetModValue((int)_maxPrecipitationValue, 2, Helper.Direction.Up);
                    // The minimum is not rounded. The cast truncates toward zero, so it stays 0
                    // unless a value below 0 was seen.
                    int miny = (int)_minPrecipitationValue;


                    // Calc delta between maxy and miny
                    double deltay = maxy - miny;

                    // diagram height
                    double dimy = diagramHeight;

                    // Calc number of steps of 2
                    double stepy = (int)deltay / 2;
                    // Calc step height for lines
                    double stepHeight = dimy / stepy;

                    // Create path for background lines
                    using SKPath backgroundPath = new SKPath();

                    // The interval count above comes from integer division of the truncated span.
                    // Example: maxy 12 and miny 0 give 6 intervals of 2, each 86 pixels high on a
                    // 516-pixel diagram; a span of 11 would give 5.
                    SKRect bounds = new SKRect();

                    using (SKPaint paintTemp = new SKPaint())
                    {
                        paintTemp.IsAntialias = true;
                        paintTemp.Style = SKPaintStyle.Fill;
                        paintTemp.TextSize = 10 * density;

                        paintTemp.MeasureText(string.Format("{0}", maxy), ref bounds);
                    }

                    //Расчет отступа для вывода значений (сделал по максимальному значеннию)
                    int leftOffset = (int)bounds.Width + 20;

                    // Draws stepy + 1 grid lines, one per 2 units, from the bottom row up to y =
                    // 30.
                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy + _verticalSpace / 2;

                        backgroundPath.MoveTo(leftOffset, (int)y);
                        backgroundPath.LineTo(info.Width, (int)y);

                        stepy--;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;
                        canvas.DrawPath(backgroundPath, paintLine);
                    }

                    // Compute dates lines and points
                    double gap = (info.Width - _horizontalSpace - leftOffset) / (dates.Count);
                    // Ticks use the same merged precipitation date list as the series, so each
                    // point sits half a slot right of its tick.
                    using var datePath = new SKPath();
                    int ind = 0;
                    int lastDay = 0;
                    var lastWidth = 0f;


                    foreach (var date in dates)
                    {
                        var cx = (float)(ind * gap + _horizontalSpace / 2) + leftOffset;
                        datePath.MoveTo(cx, (float)(info.Height - datesHeight));

                        // Paint date if day changes
                        if (lastDay == 0)
                        {
                            lastDay = date.Day;
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }
                        else if (date.Day != lastDay)
                        {
                            using (SKPaint paintText = new SKPaint())
                            {
                                paintText.IsAntialias = true;
                                paintText.Style = SKPaintStyle.Fill;
                                paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                                paintText.TextSize = 10 * density;
                                paintText.TextAlign = SKTextAlign.Center;

                                var dateText = $"{date:dd.MM.}";
                                var dateStringSKRect = new SKRect();
                                paintText.MeasureText(dateText, ref dateStringSKRect);

                                // A label is skipped when it would crowd the previous one, or when
                                // this is the final date in the list.
                                if (dateStringSKRect.Width + lastWidth + 20 < cx && date != dates.LastOrDefault())
                                {
                                    canvas.DrawText(dateText, cx, info.Height, paintText);
                                    lastWidth = cx;
                                }
                            }

                            datePath.LineTo(cx, (float)(0 + _verticalSpace / 2)); //some offset for drawing
                            lastDay = date.Day;
                        }
                        else
                        {
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }

                        ind++;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;


                        canvas.DrawPath(datePath, paintLine);
                    }

                    // Compute points in canvas and draw
                    foreach (var serie in valuesSerie)
                    {
                        var cnt = (float)serie.Values.Count;
                        // Models without precipitation data are skipped.
                        if (cnt == 0) continue;

                        var stepx = (info.Width - _horizontalSpace - leftOffset) / cnt;
                        using var path = new SKPath();
                        int pnt = 1;
                        bool fpnt = false;

                        foreach (var pair in serie.Values)
                        {
                            double vaty;
                            if ((int)deltay != 0)
                            {
                                if (!pair.Value.HasValue)
                                {
                                    pnt++;
                                    continue;
                                }
                                // Example: dimy 516, maxy 12, miny 0 and 3 units of precipitation
                                // give 516 - 43 * 3 = 387, plus 30, so y = 417.
                                vaty = dimy - dimy / deltay * (pair.Value.Value - miny) + _verticalSpace / 2;
                            }
                            else
                            {
                                // All values equals
                                vaty = (dimy) / 2;
                            }

                            // Same slot centring as the other charts: pnt 1 lies half a slot right
                            // of the first tick.
                            var vatx = stepx * pnt - stepx / 2 + _horizontalSpace / 2 + leftOffset;

                            if (!fpnt)
                            {
                                path.MoveTo((int)vatx, (int)vaty);
                                fpnt = true;
                            }
                            else
                            {
                                path.LineTo((int)vatx, (int)vaty);
                            }
                            pnt++;
                        }

                        using var paint = new SKPaint
                        {
                            IsAntialias = true,
                            Style = SKPaintStyle.Stroke,
                            Color = SKColor.Parse(serie.Color),
                            StrokeWidth = 2,
                            StrokeCap = SKStrokeCap.Butt
                        };

                        canvas.DrawPath(path, paint);
                    }

                    // Draw value texts
                    stepy = deltay / 2;
                    // Here stepy is deltay / 2 in floating point, so it equals the grid count
                    // above whenever deltay is even.
                    stepHeight = dimy / stepy;
                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy;
                        y += _verticalSpace / 2;

                        using (SKPaint paintText = new SKPaint())
                        {
                            paintText.IsAntialias = true;
                            paintText.Style = SKPaintStyle.Fill;
                            paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                            paintText.TextSize = 10 * density;

                            // Labels step down by 2 from maxy. With maxy 12, the bottom row at
                            // stepy 6 reads 0.
                            var valueText = $"{maxy - 2 * stepy}";
                            var valueStringSKRect = new SKRect();
                            paintText.MeasureText(valueText, ref valueStringSKRect);

                            canvas.DrawText(valueText, 10, (int)y + valueStringSKRect.Height / 2, paintText);
                        }

                        stepy--;
                    }
                });
            }
        }

        public ICommand PaintPressureCommand
        {
            get
            {
                // Pressure chart with the same layout, except that the axis step is searched for
                // so that at most six whole intervals divide the span exactly.
                return _paintPressureCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
                {
                    if (XlForecast?.WeatherModels == null) return;

                    var info = args.EventArgs.Info;
                    var canvas = args.EventArgs.Surface.Canvas;

                    var density = (float)DeviceDisplay.MainDisplayInfo.Density;

                    canvas.Clear();


                    var datesHeight = _datesHeight * density;
                    var diagramHeight = info.Height - _verticalSpace - datesHeight;

                    // Max and min values
                    _maxPressureMslValue = 1020;
                    // Reset before GetPressureValues, so the axis covers 1000 to 1020 before
                    // rounding even when every reading lies inside that band.
                    _minPressureMslValue = 1000;
                    var dates = GetPressureDates();
                    var valuesSerie = GetPressureValues(dates);

                    // Get maxy value and miny
                    double maxy = Helper.GetModValue((int)_maxPressureMslValue, 5, Helper.Direction.Up);
                    // Unlike the temperature chart, the minimum is always passed through
                    // GetModValue with step 5 and Direction.Down rather than held at 0.
                    int miny = (int)Helper.GetModValue(_minPressureMslValue, 5, Helper.Direction.Down);


                    // Calc delta between maxy and miny
                    double deltay = maxy - miny;

                    // diagram height
                    double dimy = diagramHeight;

                    // Find step size so that at most 6 whole steps span the range
                    int stepSize = 1;
                    // stepy is an int in this chart, so the grid loop below counts whole
                    // intervals.
                    int stepy = (int)(deltay / stepSize);
                    // Searches upward for the smallest step that divides deltay with no remainder
                    // and leaves at most 6 intervals. Example: deltay 20 tries 1 (20 intervals), 2
                    // (10), 3 (remainder), and stops at 4 with 5 intervals; deltay 35 stops at 7
                    // with 5. For a whole positive span the loop stops at the latest when stepSize
                    // equals deltay, and a span of 0 leaves at once with 0 intervals.
                    while (stepy > 6 || deltay % stepSize != 0)
                    {
                        stepSize++;
                        stepy = (int)(deltay / stepSize);
                    }
                    // Calc step height for lines
                    double stepHeight = dimy / stepy;

                    // Create path for background lines
                    using SKPath backgroundPath = new SKPath();

                    SKRect bounds = new SKRect();

                    using (SKPaint paintTemp = new SKPaint())
                    {
                        paintTemp.IsAntialias = true;
                        paintTemp.Style = SKPaintStyle.Fill;
                        paintTemp.TextSize = 10 * density;

                        paintTemp.MeasureText(string.Format("{0}", maxy), ref bounds);
                    }

                    //Расчет отступа для вывода значений
                    int leftOffset = (int)bounds.Width + 20;

                    // Draws stepy + 1 grid lines, stepSize pressure units apart, from the bottom
                    // row up to y = 30.
                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy + _verticalSpace / 2;

                        backgroundPath.MoveTo(leftOffset, (int)y);
                        backgroundPath.LineTo(info.Width, (int)y);

                        stepy--;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;

                        canvas.DrawPath(backgroundPath, paintLine);
                    }

                    // Compute dates lines and points
                    double gap = (info.Width - _horizontalSpace - leftOffset) / (dates.Count);
                    using var datePath = new SKPath();
                    int ind = 0;
                    int lastDay = 0;
                    var lastWidth = 0f;


                    foreach (var date in dates)
                    {
                        var cx = (float)(ind * gap + _horizontalSpace / 2) + leftOffset;
                        datePath.MoveTo(cx, (float)(info.Height - datesHeight));

                        // Paint date if day changes
                        if (lastDay == 0)
                        {
                            lastDay = date.Day;
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }
                        else if (date.Day != lastDay)
                        {
                            using (SKPaint paintText = new SKPaint())
                            {
                                paintText.IsAntialias = true;
                                paintText.Style = SKPaintStyle.Fill;
                                paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                                paintText.TextSize = 10 * density;
                                paintText.TextAlign = SKTextAlign.Center;

                                var dateText = $"{date:dd.MM.}";
                                var dateStringSKRect = new SKRect();
                                paintText.MeasureText(dateText, ref dateStringSKRect);

                                if (dateStringSKRect.Width + lastWidth + 20 < cx && date != dates.LastOrDefault())
                                {
                                    canvas.DrawText(dateText, cx, info.Height, paintText);
                                    lastWidth = cx;
                                }
                            }

                            datePath.LineTo(cx, (float)(0 + _verticalSpace / 2)); //some offset for drawing
                            lastDay = date.Day;
                        }
                        else
                        {
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }

                        ind++;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;


                        canvas.DrawPath(datePath, paintLine);
                    }

                    // Compute points in canvas and draw
                    foreach (var serie in valuesSerie)
                    {
                        var cnt = (float)serie.Values.Count;
                        if (cnt == 0) continue;


                        var stepx = (info.Width - _horizontalSpace - leftOffset) / cnt;
                        using var path = new SKPath();
                        int pnt = 1;
                        bool fpnt = false;

                        foreach (var pair in serie.Values)
                        {
                            double vaty;
                            if ((int)deltay != 0)
                            {
                                if (!pair.Value.HasValue)
                                {
                                    pnt++;
                                    continue;
                                }
                                // Example: maxy 1020, miny 1000, dimy 516 and a reading of 1013
                                // give 516 - 25.8 * 13 = 180.6, plus 30, so the point is drawn at
                                // y 210.
                                vaty = dimy - dimy / deltay * (pair.Value.Value - miny) + _verticalSpace / 2;
                            }
                            else
                            {
                                // All values equals
                                vaty = (dimy) / 2;
                            }

                            var vatx = stepx * pnt - stepx / 2 + _horizontalSpace / 2 + leftOffset;

                            if (!fpnt)
                            {
                                path.MoveTo((int)vatx, (int)vaty);
                                fpnt = true;
                            }
                            else
                            {
                                path.LineTo((int)vatx, (int)vaty);
                            }
                            pnt++;
                        }

                        using var paint = new SKPaint
                        {
                            IsAntialias = true,
                            Style = SKPaintStyle.Stroke,
                            Color = SKColor.Parse(serie.Color),
                            StrokeWidth = 2,
                            StrokeCap = SKStrokeCap.Butt
                        };

                        // Each model's pressure line is stroked in its own colour on top of the
                        // grid.
                        canvas.DrawPath(path, paint);
                    }

                    // Draw value texts
                    stepy = (int)(deltay / stepSize);
                    // Recomputed with the same integer division as the grid, so labels and lines
                    // match row for row.
                    stepHeight = dimy / stepy;
                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy;
                        y += _verticalSpace / 2;

                        using (SKPaint paintText = new SKPaint())
                        {
                            paintText.IsAntialias = true;
                            paintText.Style = SKPaintStyle.Fill;
                            paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                            paintText.TextSize = 10 * density;

                            // Labels step down by stepSize. With maxy 1020 and stepSize 4, the
                            // rows read 1000, 1004, …, 1020 from bottom to top.
                            var valueText = $"{maxy - stepSize * stepy}";
                            var valueStringSKRect = new SKRect();
                            paintText.MeasureText(valueText, ref valueStringSKRect);

                            canvas.DrawText(valueText, 10, (int)y + valueStringSKRect.Height / 2, paintText);
                        }

                        stepy--;
                    }
                });
            }
        }

        /// <summary>
        ///     PaintCommand
        /// </summary>
        public ICommand PaintWindCommand
        {
            get
            {
                // Wind speed chart with the same layout. The axis step is picked from the largest
                // converted wind speed, and the minimum is fixed at 0.
                return _paintWindCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
                {
                    if (XlForecast?.WeatherModels == null) return;

                    var info = args.EventArgs.Info;
                    var canvas = args.EventArgs.Surface.Canvas;
                    var density = (float)DeviceDisplay.MainDisplayInfo.Density;

                    canvas.Clear();


                    var datesHeight = _datesHeight * density;
                    var diagramHeight = info.Height - (float)_verticalSpace - datesHeight;


                    var dates = GetWindDates();
                    // maxWindSpeedValue comes back already converted by Helper.GetWindSpeedVal and
                    // is never below the unit's floor set in GetWindValues.
                    var valuesSerie = GetWindValues(dates, out var maxWindSpeedValue);

                    // Steps are 20 above 50, 10 above 30, 5 above 20 and 4 otherwise. Example: the
                    // km/h floor of 50 is not above 50 but is above 30, so it gives step 10; the
                    // m/s floor of 15 and the floor of 8 for other units both give step 4.
                    int step = 4;
                    if (maxWindSpeedValue > 50) step = 20;
                    else if (maxWindSpeedValue > 30) step = 10;
                    else if (maxWindSpeedValue > 20) step = 5;
                    // Get maxy value and miny
                    double maxy = Helper.GetModValue((int)maxWindSpeedValue, step, Helper.Direction.Up);
                    // Wind speeds are plotted from a zero base.
                    int miny = 0;
                    // End get ranges for wind speed

                    // Calc delta between maxy and miny
                    double deltay = maxy - miny;

                    // diagram height
                    double dimy = diagramHeight;

                    // Calc number of steps
                    double stepy = deltay / step;
                    // Calc step height for lines
                    double stepHeight = dimy / stepy;

                    // Create path for background lines
                    using SKPath backgroundPath = new SKPath();

                    SKRect bounds = new SKRect();

                    using (SKPaint paintTemp = new SKPaint())
                    {
                        paintTemp.IsAntialias = true;
                        paintTemp.Style = SKPaintStyle.Fill;
                        paintTemp.TextSize = 10 * density;

                        paintTemp.MeasureText(string.Format("{0}", maxy), ref bounds);
                    }

                    //Расчет отступа для вывода значений (сделал по максимальному значеннию)
                    int leftOffset = (int)bounds.Width + 20;

                    // Example: if maxy is 60 with step 10, there are 6 intervals, 86 pixels apart
                    // on a 516-pixel diagram.
                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy + _verticalSpace / 2;

                        backgroundPath.MoveTo(leftOffset, (int)y);
                        backgroundPath.LineTo(info.Width, (int)y);

                        stepy--;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;

                        canvas.DrawPath(backgroundPath, paintLine);
                    }
                    // Wind ticks come from GetWindDates, so their count can differ from the gust
                    // chart's when the models cover different times.
                    double gap = (info.Width - _horizontalSpace - leftOffset) / (dates.Count);
                    using var datePath = new SKPath();
                    int ind = 0;
                    int lastDay = 0;
                    var lastWidth = 0f;


                    foreach (var date in dates)
                    {
                        var cx = (float)(ind * gap + _horizontalSpace / 2) + leftOffset;
                        datePath.MoveTo(cx, (float)(info.Height - datesHeight));

                        // Paint date if day changes
                        if (lastDay == 0)
                        {
                            lastDay = date.Day;
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }
                        else if (date.Day != lastDay)
                        {
                            using (SKPaint paintText = new SKPaint())
                            {
                                paintText.IsAntialias = true;
                                paintText.Style = SKPaintStyle.Fill;
                                paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                                paintText.TextSize = 10 * density;
                                paintText.TextAlign = SKTextAlign.Center;

                                var dateText = $"{date:dd.MM.}";
                                var dateStringSKRect = new SKRect();
                                paintText.MeasureText(dateText, ref dateStringSKRect);

                                if (dateStringSKRect.Width + lastWidth + 20 < cx && date != dates.LastOrDefault())
                                {
                                    canvas.DrawText(dateText, cx, info.Height, paintText);
                                    lastWidth = cx;
                                }
                            }

                            datePath.LineTo(cx, (float)(0 + _verticalSpace / 2)); //some offset for drawing
                            lastDay = date.Day;
                        }
                        else
                        {
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }

                        ind++;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;


                        canvas.DrawPath(datePath, paintLine);
                    }

                    // Compute points in canvas and draw
                    foreach (var serie in valuesSerie)
                    {
                        var cnt = (float)serie.Values.Count;
                        // Models without wind data are skipped.
                        if (cnt == 0) continue;


                        var stepx = (info.Width - _horizontalSpace - leftOffset) / cnt;
                        using var path = new SKPath();
                        int pnt = 1;
                        bool fpnt = false;

                        foreach (var pair in serie.Values)
                        {
                            double vaty;
                            if ((int)deltay != 0)
                            {
                                if (!pair.Value.HasValue)
                                {
                                    pnt++;
                                    continue;
                                }
                                // Example: maxy 60, dimy 516 and a wind speed of 25 give 516 - 8.6
                                // * 25 = 301, plus 30, so y = 331.
                                vaty = dimy - dimy / deltay * (pair.Value.Value - miny) + _verticalSpace / 2;
                            }
                            else
                            {
                                // All values equals
                                vaty = (dimy) / 2;
                            }

                            var vatx = stepx * pnt - stepx / 2 + _horizontalSpace / 2 + leftOffset;
                            if (!fpnt)
                            {
                                path.MoveTo((int)vatx, (int)vaty);
                                fpnt = true;
                            }
                            else
                            {
                                path.LineTo((int)vatx, (int)vaty);
                            }
                            pnt++;
                        }

                        using var paint = new SKPaint
                        {
                            IsAntialias = true,
                            Style = SKPaintStyle.Stroke,
                            Color = SKColor.Parse(serie.Color),
                            StrokeWidth = 2,
                            StrokeCap = SKStrokeCap.Butt
                        };

                        canvas.DrawPath(path, paint);
                    }

                    // Draw value texts
                    stepy = deltay / step;
                    stepHeight = dimy / stepy;
                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy;
                        y += _verticalSpace / 2;

                        using (SKPaint paintText = new SKPaint())
                        {
                            paintText.IsAntialias = true;
                            paintText.Style = SKPaintStyle.Fill;
                            paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                            paintText.TextSize = 10 * density;

                            // Labels count down by step from maxy, so the bottom row reads maxy -
                            // deltay = 0.
                            var valueText = $"{maxy - step * stepy}";
                            var valueStringSKRect = new SKRect();
                            paintText.MeasureText(valueText, ref valueStringSKRect);

                            canvas.DrawText(valueText, 10, (int)y + valueStringSKRect.Height / 2, paintText);
                        }

                        stepy--;
                    }
                });
            }
        }

        /// <summary>
        ///     PaintCommand
        /// </summary>
        public ICommand PaintGustCommand
        {
            get
            {
                // Gust chart with the same layout and step choice as the wind chart, fed by
                // GetGustsDates and GetGustsValues.
                return _paintGustCommand ??= new Command<SurfaceEventArgsWithParameter>(args =>
                {
                    if (XlForecast?.WeatherModels == null) return;

                    var info = args.EventArgs.Info;
                    var canvas = args.EventArgs.Surface.Canvas;

                    var density = (float)DeviceDisplay.MainDisplayInfo.Density;

                    canvas.Clear();

                    var datesHeight = _datesHeight * density;
                    var diagramHeight = info.Height - _verticalSpace - datesHeight;


                    var dates = GetGustsDates();
                    // maxGustsValue starts at the unit's floor and rises to the largest converted
                    // gust inside the window.
                    var valuesSerie = GetGustsValues(dates, out var maxGustsValue);

                    int step = 4;
                    // Example: a largest gust of 72 picks step 20, 25 picks step 5, and 18 stays
                    // at step 4.
                    if (maxGustsValue > 50) step = 20;
                    else if (maxGustsValue > 30) step = 10;
                    else if (maxGustsValue > 20) step = 5;

                    // Get maxy value and miny
                    double maxy = Helper.GetModValue((int)maxGustsValue, step, Helper.Direction.Up);
                    // Gusts are also plotted from zero.
                    int miny = 0;
                    // End get ranges for wind speed

                    // Calc delta between maxy and miny
                    double deltay = maxy - miny;

                    // diagram height
                    double dimy = diagramHeight;

                    // Calc number of steps
                    double stepy = deltay / step;
                    // Calc step height for lines
                    double stepHeight = dimy / stepy;

                    // Create path for background lines
                    using SKPath backgroundPath = new SKPath();

                    SKRect bounds = new SKRect();

                    using (SKPaint paintTemp = new SKPaint())
                    {
                        paintTemp.IsAntialias = true;
                        paintTemp.Style = SKPaintStyle.Fill;
                        paintTemp.TextSize = 10 * density;

                        paintTemp.MeasureText(string.Format("{0}", maxy), ref bounds);
                    }

                    //Расчет отступа для вывода значений (сделал по максимальному значеннию)
                    int leftOffset = (int)bounds.Width + 20;

                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy + _verticalSpace / 2;

                        backgroundPath.MoveTo(leftOffset, (int)y);
                        backgroundPath.LineTo(info.Width, (int)y);

                        stepy--;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;

                        canvas.DrawPath(backgroundPath, paintLine);
                    }

                    // Gust ticks follow the merged gust timestamps, one slot per entry.
                    double gap = (info.Width - _horizontalSpace - leftOffset) / (dates.Count);
                    using var datePath = new SKPath();
                    int ind = 0;
                    int lastDay = 0;
                    var lastWidth = 0f;


                    foreach (var date in dates)
                    {
                        var cx = (float)(ind * gap + _horizontalSpace / 2) + leftOffset;
                        datePath.MoveTo(cx, (float)(info.Height - datesHeight));

                        // Paint date if day changes
                        if (lastDay == 0)
                        {
                            lastDay = date.Day;
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }
                        else if (date.Day != lastDay)
                        {
                            using (SKPaint paintText = new SKPaint())
                            {
                                paintText.IsAntialias = true;
                                paintText.Style = SKPaintStyle.Fill;
                                paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                                paintText.TextSize = 10 * density;
                                paintText.TextAlign = SKTextAlign.Center;

                                var dateText = $"{date:dd.MM.}";
                                var dateStringSKRect = new SKRect();
                                paintText.MeasureText(dateText, ref dateStringSKRect);

                                if (dateStringSKRect.Width + lastWidth + 20 < cx && date != dates.LastOrDefault())
                                {
                                    canvas.DrawText(dateText, cx, info.Height, paintText);
                                    lastWidth = cx;
                                }
                            }

                            datePath.LineTo(cx, (float)(0 + _verticalSpace / 2)); //some offset for drawing
                            lastDay = date.Day;
                        }
                        else
                        {
                            datePath.LineTo(cx, (float)(info.Height - _verticalSpace / 6 - datesHeight));
                        }

                        ind++;
                    }

                    using (SKPaint paintLine = new SKPaint())
                    {
                        paintLine.IsAntialias = true;
                        paintLine.Style = SKPaintStyle.Stroke;
                        paintLine.Color = SKColor.Parse(((Color)Application.Current.Resources["SeparatorColor"]).ToHexString());
                        paintLine.StrokeWidth = 2;


                        canvas.DrawPath(datePath, paintLine);
                    }

                    // Compute points in canvas and draw
                    foreach (var serie in valuesSerie)
                    {
                        var cnt = (float)serie.Values.Count;
                        // Models with no gust data at all are skipped.
                        if (cnt == 0) continue;


                        var stepx = (info.Width - _horizontalSpace - leftOffset) / cnt;
                        using var path = new SKPath();
                        int pnt = 1;
                        bool fpnt = false;

                        foreach (var pair in serie.Values)
                        {
                            double vaty;
                            if ((int)deltay != 0)
                            {
                                if (!pair.Value.HasValue)
                                {
                                    pnt++;
                                    continue;
                                }
                                // Same mapping as wind. With maxy 80 and dimy 516, a gust of 40
                                // lands at 516 - 6.45 * 40 = 258, plus 30, so y = 288.
                                vaty = dimy - dimy / deltay * (pair.Value.Value - miny) + _verticalSpace / 2;
                            }
                            else
                            {
                                // All values equals
                                vaty = (dimy) / 2;
                            }

                            var vatx = stepx * pnt - stepx / 2 + _horizontalSpace / 2 + leftOffset;

                            if (!fpnt)
                            {
                                path.MoveTo((int)vatx, (int)vaty);
                                fpnt = true;
                            }
                            else
                            {
                                path.LineTo((int)vatx, (int)vaty);
                            }
                            pnt++;
                        }

                        using var paint = new SKPaint
                        {
                            IsAntialias = true,
                            Style = SKPaintStyle.Stroke,
                            Color = SKColor.Parse(serie.Color),
                            StrokeWidth = 2,
                            StrokeCap = SKStrokeCap.Butt
                        };

                        canvas.DrawPath(path, paint);
                    }

                    // Draw value texts
                    stepy = deltay / step;
                    stepHeight = dimy / stepy;
                    while (stepy > -1)
                    {
                        double y = stepHeight * stepy;
                        y += _verticalSpace / 2;

                        using (SKPaint paintText = new SKPaint())
                        {
                            paintText.IsAntialias = true;
                            paintText.Style = SKPaintStyle.Fill;
                            paintText.Color = SKColor.Parse(((Color)Application.Current.Resources["GraphLegendColor"]).ToHexString());
                            paintText.TextSize = 10 * density;

                            // The bottom label reads maxy - deltay = 0 and the top label reads
                            // maxy.
                            var valueText = $"{maxy - step * stepy}";
                            var valueStringSKRect = new SKRect();
                            paintText.MeasureText(valueText, ref valueStringSKRect);

                            canvas.DrawText(valueText, 10, (int)y + valueStringSKRect.Height / 2, paintText);
                        }

                        stepy--;
                    }
                });
            }
        }

        /// <summary>
        /// Read on every call, so a rotation changes the time window on the next paint.
        /// </summary>
        private DisplayOrientation GetOrientation()
        {
            return DeviceDisplay.MainDisplayInfo.Orientation;
        }

        private List<DateTime> GetTemperatureDates()
        {
            // Landscape shows 240 hours, ten days; any other orientation shows 48 hours.
            var hours = GetOrientation() == DisplayOrientation.Landscape ? 240 : 48;

            List<DateTime> dates = new List<DateTime>();

            var maxTime = DateTime.Now.AddHours(hours);
            // The window starts one hour before now, so an entry for the current hour stays on the
            // chart.
            var minTime = DateTime.Now.AddHours(-1);
            //Max and min dates
            foreach (var v in XlForecast.WeatherModels)
            {
                // Models without temperature data add no timestamps.
                if (v.Temperature == null || v.Temperature.Count <= 0) continue;
                foreach (var td in v.Temperature)
                {
                    var timestamp = td.Timestamp;

                    // break ends this model's list at the first timestamp past the window, so
                    // later entries are not read. That matches the window only when the list runs
                    // in ascending time.
                    if (timestamp > maxTime) break;
                    // Entries older than one hour are skipped, but the scan goes on.
                    if (timestamp < minTime) continue;


                    // Linear insertion keeps dates sorted and free of duplicates. Example: with
                    // [10:00, 12:00], 11:00 stops at index 1 and is inserted there; 12:00 stops at
                    // index 1, meets an equal entry and is dropped; 13:00 runs off the end and is
                    // appended.
                    int ix = 0;
                    while (ix < dates.Count && dates[ix] < timestamp) ix++;

                    if (dates.Count == ix)
                        dates.Add(timestamp);
                    else if (dates[ix] > timestamp) dates.Insert(ix, timestamp);
                }
            }

            return dates;
        }

        /// <summary>
        /// Returns one series per weather model, in model order, even for models with no
        /// temperature data, whose series then has no values.
        /// </summary>
        private List<DateValueSerie> GetTemperatureValues(List<DateTime> dates)
        {
            var series = new List<DateValueSerie>();

            foreach (var v in XlForecast.WeatherModels)
            {
                var pairs = new List<DateValuePair>();
                // A model whose list is null or empty keeps an empty pairs list but still adds a
                // series.
                if (v.Temperature is { Count: > 0 })
                {
                    foreach (var dateTime in dates)
                    {
                        double? dp = null;
                        // Exact timestamp match only. A model whose time differs from the merged
                        // list by any amount gets null for that slot.
                        var pm = v.Temperature.FirstOrDefault(t => t.Timestamp == dateTime);

                        if (pm != null && pm.Value.HasValue)
                        {
                            dp = pm.Value.Value;

                            // Widens the shared range fields, which the temperature paint resets
                            // first. Example: with 20 and 0 preset, values 24.3 and -3 leave max
                            // 24.3 and min -3.
                            if (dp.Value > _maxTemperatureValue) _maxTemperatureValue = dp.Value;
                            if (dp.Value < _minTemperatureValue) _minTemperatureValue = dp.Value;
                        }

                        pairs.Add(new DateValuePair
                        {
                            DateTime = dateTime,
                            Value = dp
                        });
                    }
                }

                // Model carries the model type, and Color carries the hex string from
                // Layout.GetColorForModelType, later parsed by SKColor.Parse in the painter.
                series.Add(new DateValueSerie
                {
                    Model = v.Type.Type,
                    Values = pairs,
                    Color = Layout.GetColorForModelType(v.Type.Type)
                });
            }

            return series;
        }

        // SLP
        private List<DateTime> GetPressureDates()
        {
            // Same window and merge as GetTemperatureDates, applied to PressureMsl.
            var hours = GetOrientation() == DisplayOrientation.Landscape ? 240 : 48;

            List<DateTime> dates = new List<DateTime>();

            var maxTime = DateTime.Now.AddHours(hours);
            var minTime = DateTime.Now.AddHours(-1);
            //Max and min dates
            foreach (var v in XlForecast.WeatherModels)
            {
                if (v.PressureMsl == null || v.PressureMsl.Count <= 0) continue;
                foreach (var td in v.PressureMsl)
                {
                    var timestamp = td.Timestamp;

                    if (timestamp > maxTime) break;
                    if (timestamp < minTime) continue;


                    int ix = 0;
                    while (ix < dates.Count && dates[ix] < timestamp) ix++;

                    if (dates.Count == ix)
                        dates.Add(timestamp);
                    else if (dates[ix] > timestamp) dates.Insert(ix, timestamp);
                }
            }

            return dates;
        }

        private List<DateValueSerie> GetPressureValues(List<DateTime> dates)
        {
            List<DateValueSerie> series = new List<DateValueSerie>();

            foreach (var v in XlForecast.WeatherModels)
            {
                List<DateValuePair> pairs = new List<DateValuePair>();
                if (v.PressureMsl is { Count: > 0 })
                {
                    foreach (var dateTime in dates)
                    {
                        double? dp = null;
                        var pm = v.PressureMsl.FirstOrDefault(t => t.Timestamp == dateTime);

                        if (pm != null && pm.Value.HasValue)
                        {
                            dp = pm.Value.Value;

                            // Widens the pressure range preset to 1000..1020. For example, a
                            // reading of 987 lowers the minimum to 987.
                            if (dp.Value > _maxPressureMslValue) _maxPressureMslValue = dp.Value;
                            if (dp.Value < _minPressureMslValue) _minPressureMslValue = dp.Value;
                        }

                        pairs.Add(new DateValuePair
                        {
                            DateTime = dateTime,
                            Value = dp
                        });
                    }
                }

                // Every model adds a series, empty when it has no pressure data.
                series.Add(new DateValueSerie
                {
                    Model = v.Type.Type,
                    Values = pairs,
                    Color = Layout.GetColorForModelType(v.Type.Type)
                });
            }

            return series;
        }

        private List<DateTime> GetGustsDates()
        {
            // Same window rules for gusts: 240 hours in landscape, 48 otherwise, starting one hour
            // ago.
            var hours = GetOrientation() == DisplayOrientation.Landscape ? 240 : 48;

            var dates = new List<DateTime>();

            var maxTime = DateTime.Now.AddHours(hours);
            var minTime = DateTime.Now.AddHours(-1);
            //Max and min dates
            foreach (var v in XlForecast.WeatherModels)
            {
                if (v.Gusts == null || v.Gusts.Count <= 0) continue;
                foreach (var td in v.Gusts)
                {
                    var timestamp = td.Timestamp;

                    if (timestamp > maxTime) break;
                    if (timestamp < minTime) continue;


                    int ix = 0;
                    while (ix < dates.Count && dates[ix] < timestamp) ix++;

                    if (dates.Count == ix)
                        dates.Add(timestamp);
                    else if (dates[ix] > timestamp) dates.Insert(ix, timestamp);
                }
            }

            return dates;
        }

        private List<DateValueSerie> GetGustsValues(List<DateTime> dates, out double maxGustsValue)
        {
            // Floor for the axis maximum, which depends on the chosen unit: 50 for km/h, 15 for
            // m/s and 8 for any other WindType.
            maxGustsValue = Settings.WindType == WindType.Kmh ? 50 : Settings.WindType == WindType.Ms ? 15 : 8;

            var series = new List<DateValueSerie>();

            foreach (var v in XlForecast.WeatherModels)
            {
                var pairs = new List<DateValuePair>();
                if (v.Gusts is { Count: > 0 })
                {
                    foreach (var dateTime in dates)
                    {
                        double? dp = null;
                        // The pattern test handles both a missing entry and an entry whose Value
                        // is null.
                        var pm = v.Gusts.FirstOrDefault(t => t.Timestamp == dateTime);
                        if (pm is { Value: not null })
                        {
                            // Each raw gust goes through Helper.GetWindSpeedVal with the current
                            // Settings before it is stored or compared, so stored values and the
                            // maximum share one converted scale.
                            dp = Helper.GetWindSpeedVal(pm.Value.Value, Settings);
                            // A lifted comparison on double?, where dp is non-null in this branch.
                            if (dp > maxGustsValue) maxGustsValue = dp.Value;
                        }

                        pairs.Add(new DateValuePair
                        {
                            DateTime = dateTime,
                            Value = dp
                        });
                    }
                }

                series.Add(new DateValueSerie
                {
                    Model = v.Type.Type,
                    Values = pairs,
                    Color = Layout.GetColorForModelType(v.Type.Type)
                });
            }

            return series;
        }

        private List<DateTime> GetWindDates()
        {
            var hours = GetOrientation() == DisplayOrientation.Landscape ? 240 : 48;

            var dates = new List<DateTime>();

            var maxTime = DateTime.Now.AddHours(hours);
            var minTime = DateTime.Now.AddHours(-1);
            //Max and min dates
            foreach (var v in XlForecast.WeatherModels)
            {
                // Same merge as the other date builders; the pattern test skips models without
                // wind data.
                if (v.WindSpeed is { Count: > 0 })
                    foreach (var td in v.WindSpeed)
                    {
                        var timestamp = td.Timestamp;

                        if (timestamp > maxTime) break;
                        if (timestamp < minTime) continue;


                        var ix = 0;
                        while (ix < dates.Count && dates[ix] < timestamp) ix++;

                        if (dates.Count == ix)
                            dates.Add(timestamp);
                        else if (dates[ix] > timestamp)
                            dates.Insert(ix, timestamp);
                    }
            }

            return dates;
        }

        private List<DateValueSerie> GetWindValues(List<DateTime> dates, out double maxWindSpeedValue)
        {
            // Same unit-based floors as for gusts: 50, 15 or 8.
            maxWindSpeedValue = Settings.WindType == WindType.Kmh ? 50 : Settings.WindType == WindType.Ms ? 15 : 8;

            var series = new List<DateValueSerie>();

            foreach (var v in XlForecast.WeatherModels)
            {
                var pairs = new List<DateValuePair>();
                if (v.WindSpeed is { Count: > 0 })
                {
                    foreach (var dateTime in dates)
                    {
                        double? dp = null;
                        var pm = v.WindSpeed.FirstOrDefault(t => t.Timestamp == dateTime);
                        if (pm is { Value: not null })
                        {
                            // Converted the same way as gusts before storing and before the
                            // maximum check.
                            dp = Helper.GetWindSpeedVal(pm.Value.Value, Settings);
                            if (dp > maxWindSpeedValue) maxWindSpeedValue = dp.Value;
                        }

                        pairs.Add(new DateValuePair
                        {
                            DateTime = dateTime,
                            Value = dp
                        });
                    }
                }

                series.Add(new DateValueSerie
                {
                    Model = v.Type.Type,
                    Values = pairs,
                    Color = Layout.GetColorForModelType(v.Type.Type)
                });
            }

            return series;
        }

        private List<DateTime> GetPrecipitationDates()
        {
            // Precipitation uses the same orientation-dependent window.
            var hours = GetOrientation() == DisplayOrientation.Landscape ? 240 : 48;

            var dates = new List<DateTime>();

            var maxTime = DateTime.Now.AddHours(hours);
            var minTime = DateTime.Now.AddHours(-1);
            //Max and min dates
            foreach (var v in XlForecast.WeatherModels)
            {
                if (v.Precipitation == null || v.Precipitation.Count <= 0) continue;
                foreach (var td in v.Precipitation)
                {
                    var timestamp = td.Timestamp;

                    if (timestamp > maxTime) break;
                    if (timestamp < minTime) continue;


                    int ix = 0;
                    while (ix < dates.Count && dates[ix] < timestamp) ix++;

                    if (dates.Count == ix)
                        dates.Add(timestamp);
                    else if (dates[ix] > timestamp) dates.Insert(ix, timestamp);
                }
            }

            return dates;
        }

        private List<DateValueSerie> GetPrecipitationValues(List<DateTime> dates)
        {
            var series = new List<DateValueSerie>();

            foreach (var v in XlForecast.WeatherModels)
            {
                var pairs = new List<DateValuePair>();
                if (v.Precipitation is { Count: > 0 })
                {
                    foreach (var dateTime in dates)
                    {
                        double? dp = null;
                        var pm = v.Precipitation.FirstOrDefault(t => t.Timestamp == dateTime);

                        if (pm != null && pm.Value.HasValue)
                        {
                            dp = pm.Value.Value;

                            // Widens the precipitation range preset to 0..10.
                            if (dp > _maxPrecipitationValue) _maxPrecipitationValue = dp.Value;
                            if (dp < _minPrecipitationValue) _minPrecipitationValue = dp.Value;
                        }

                        pairs.Add(new DateValuePair
                        {
                            DateTime = dateTime,
                            Value = dp
                        });
                    }
                }

                series.Add(new DateValueSerie
                {
                    Model = v.Type.Type,
                    Values = pairs,
                    Color = Layout.GetColorForModelType(v.Type.Type)
                });
            }

            return series;
        }

        /// <summary>
        /// Ordinal comparison. A notice is raised only when the text actually changes, including a
        /// change from null to empty.
        /// </summary>
        public string CurrentLocationCity
        {
            get => _currentLocationCity;
            set
            {
                if (string.Equals(_currentLocationCity, value, StringComparison.Ordinal)) return;
                _currentLocationCity = value;
                RaisePropertyChanged();
            }
        }

        public string CurrentLocationState
        {
            get => _currentLocationState;
            set
            {
                if (string.Equals(_currentLocationState, value, StringComparison.Ordinal)) return;
                _currentLocationState = value;
                RaisePropertyChanged();
            }
        }

        public XlForecast XlForecast
        {
            get => _xlForecast;
            set
            {
                if (Equals(_xlForecast, value)) return;

                // The field is set before any notice, so a handler that repaints on these notices
                // reads the new forecast.
                _xlForecast = value;

                // Initialize commands after data loaded
                {
                    // ReSharper disable ExplicitCallerInfoArgument
                    RaisePropertyChanged("PaintTemperatureCommand");
                    // The five paint command properties get change notices so their bindings are
                    // read again; the getters hand back the same cached Command objects.
                    RaisePropertyChanged("PaintPrecipitationCommand");
                    RaisePropertyChanged("PaintPressureCommand");
                    RaisePropertyChanged("PaintWindCommand");
                    RaisePropertyChanged("PaintGustCommand");
                    // ReSharper restore ExplicitCallerInfoArgument
                }

                // The notice for XlForecast itself is raised last.
                RaisePropertyChanged();
            }
        }

        public ICommand RefreshCommand
        {
            // Requests an update with forceUpdate true and leaves IsDataRefreshing false.
            get { return _refreshCommand ??= new Command(() => UpdateData(true, false)); }
        }

        public ICommand InfoTappedCommand
        {
            // Pushes the trend legend page model through CoreMethods.
            get { return _infoTappedCommand ??= new Command(async () => await CoreMethods.PushPageModel<TrendLegendPageModel>()); }
        }

        public ICommand SettingsTappedCommand
        {
            // Pushes the trend configuration page model through CoreMethods.
            get { return _settingsTappedCommand ??= new Command(async () => await CoreMethods.PushPageModel<TrendConfigPageModel>()); }
        }

        /// <summary>
        /// SetData sets both wind headers to Helper.WindUnits().
        /// </summary>
        public string WindSpeedHead
        {
            get => _windSpeedHead;
            set
            {
                if (string.Equals(_windSpeedHead, value, StringComparison.Ordinal)) return;
                _windSpeedHead = value;
                RaisePropertyChanged();
            }
        }

        public string WindGustsHead
        {
            get => _windGustsHead;
            set
            {
                if (string.Equals(_windGustsHead, value, StringComparison.Ordinal)) return;
                _windGustsHead = value;
                RaisePropertyChanged();
            }
        }

        public WeatherTrendPageModel(
            ISettings settings,
            IBoilerPlate boilerPlate,
            IRepository repository,
            IResources lang
        ) : base(settings, boilerPlate, repository, lang)
        {
            // The title text comes from the language resources under the key Wettertrend.
            Title = Lang.GetString("Wettertrend");

            CurrentLocationCity = "";
            CurrentLocationState = "";

            // Subscriptions are made once per instance, in the constructor, so messages reach this
            // page model for as long as it stays subscribed.
            InitMessages();
        }

        public override void Init(object initData)
        {
            // Loads whatever the repository has cached right away; fresher data follows through
            // the messages set up in InitMessages.
            SetData();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Every appearance asks for an unforced update with IsDataRefreshing set. UpdateData
            // ignores the request while an earlier one is still pending.
            UpdateData(false, true);
        }

        private void InitMessages()
        {
            // The XlForecastUpdate message ends a request. It clears all three busy flags, the
            // only place in this class that resets IsBusy, and reloads the data; the bool payload
            // is not read.
            MessagingCenter.Subscribe<Repository, bool>(this, "XlForecastUpdate", (sender, status) =>
            {
                IsBusy = false;
                IsDataRefreshing = false;
                IsRefreshing = false;
                SetData();
            });

            MessagingCenter.Subscribe<Repository, bool>(this, "LocationUpdate", (sender, status) =>
            {
                // A location change requests both updates with forceUpdate true and the refreshing
                // flag set.
                UpdateData(true, true);
            });

            MessagingCenter.Subscribe<App>(this, "RefreshData", (sender) =>
            {
                // An app-wide RefreshData message requests an unforced update.
                UpdateData(false, true);
            });
        }

        /// <summary>
        /// IsBusy lets only one request run at a time: a second call while one is pending does
        /// nothing until XlForecastUpdate clears the flag.
        /// </summary>
        private void UpdateData(bool forceUpdate, bool isDataRefreshing)
        {
            if (IsBusy) return;

            IsBusy = true;
            IsDataRefreshing = isDataRefreshing;

            // This method returns without waiting; new data is loaded by SetData when the
            // XlForecastUpdate message arrives.
            Repository.UpdateXlForecast(forceUpdate);
            Repository.UpdateStormWarnings(forceUpdate);
        }

        /// <summary>
        /// Because the method is async void, exceptions never reach the caller, so the try/catch
        /// covers both the synchronous part and the code after the await.
        /// </summary>
        private async void SetData()
        {
            try
            {
                // Both chart headers show the same wind unit text.
                WindSpeedHead = Helper.WindUnits();
                WindGustsHead = Helper.WindUnits();

                var forecastCache = Repository.GetForecast();
                // Location labels change only when a forecast is cached; otherwise the previous
                // text stays.
                if (forecastCache?.Value is not null)
                {
                    CurrentLocationCity = forecastCache.Value.Name;
                    // Shown as the admin area name followed by the country code in brackets.
                    CurrentLocationState = $"{forecastCache.Value.AdminName} ({forecastCache.Value.CountryCode})";
                }

                var xlForecastCache = Repository.GetXlForecast();
                var xlForecast = xlForecastCache?.Value;

                // Without cached models the method ends here, and XlForecast keeps its previous
                // value.
                if (xlForecast?.WeatherModels == null) return;

                // Models flagged WelvaZo are hidden unless the setting allows them.
                if (!Settings.WelvaZo)
                    xlForecast.WeatherModels = xlForecastCache.Value.WeatherModels.Where(m => !m.Type.WelvaZo).ToList();

                // This await runs after the WelvaZo filter has been applied to xlForecast.
                var wmTypes = await Repository.GetWeatherModelTypes(false);
                // showing is a deferred LINQ query, enumerated again for each model checked with
                // Contains below.
                var showing = wmTypes?.Where(m => m.ShowGraph).Select(m => m.Type);

                // When the model-type list is available, the models are filtered again to those
                // marked ShowGraph. This second filter starts from
                // xlForecastCache.Value.WeatherModels again, not from the WelvaZo-filtered list.
                // When the list is null, all models stay in.
                if (xlForecast?.WeatherModels != null && showing != null)
                    xlForecast.WeatherModels = xlForecastCache.Value.WeatherModels.Where(m => showing.Contains(m.Type.Type)).ToList();

                // The setter raises its notices only here, after both filters ran, and only when
                // this is a different instance from the one held.
                XlForecast = xlForecast;
            }
            catch
            {
                // Any failure clears the forecast, so every paint command returns at its null
                // check and leaves its canvas as it was.
                XlForecast = null;
            }
        }
    }
}
