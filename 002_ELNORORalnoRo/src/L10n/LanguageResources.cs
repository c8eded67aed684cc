/*
 * Loads quoted key/value pairs from an embedded text resource picked by the saved language code,
 * with "de" as the fallback, and serves lookups that fall back to the key itself. Resources fills
 * its dictionary once, from the constructor through Import. TranslateExtension lets XAML resolve
 * the registered IResources from the FreshMvvm container and pass its Text to GetString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.L10n
{
    public class Resources : IResources
    {
        /// <summary>
        /// Stays null when no resource stream is found, and then GetString returns every key
        /// unchanged.
        /// </summary>
        Dictionary<string, string> _strings;
        readonly ISettings _settings;

        public Resources(ISettings settings)
        {
            _settings = settings;
            Import();
        }

        public string GetString(string key)
        {
            if (_strings == null)
            {
                return key;
            }

            var found = _strings.TryGetValue(key, out string result);

            if(!found)
            {
                return key;
            }

            // Literal backslash-n pairs in the file become real line breaks, so a stored value
            // a\nb is returned as two lines.
            return result.Replace("\\n", Environment.NewLine);
        }

        // the language file gets loaded on construction
        public void Import()
        {
            // only load the file for the current language
            using (var fileStream = Helper.GetStreamForEmbeddedResource("L10n." + (_settings.LastLangCode ?? "de") + ".txt"))
            {
                if (fileStream == null)
                {
                    return;
                }

                // A fresh dictionary is created only once the stream exists, so a missing file
                // leaves _strings null.
                _strings = new Dictionary<string, string>();
            
                using (var reader = new StreamReader(fileStream))
                {
                    string line;

                    while((line = reader.ReadLine()) != null)
                    {
                        if (string.IsNullOrEmpty(line))
                        {
                            continue;
                        }

                        // The groups are greedy, so for "a" = "b" the key is a and the value is b.
                        var match = new Regex("\"(.*)\" = \"(.*)\"").Match(line);

                        var key = match.Groups[1].ToString();
                        var value = match.Groups[2].ToString();

                        // The first occurrence of a key wins, and later duplicates in the file are
                        // ignored.
                        if (!_strings.ContainsKey(key))
                        {
                            _strings.Add(key, value);
                        }
                    }
                }
            }
        }
    }
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
	{
		public string Text { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
            // A markup element without Text yields an empty string instead of calling the service.
            if (Text == null)
			{
				return "";
			}

            // The service is resolved from the container on every call.
            return FreshIOC.Container.Resolve<IResources>().GetString(Text);
		}
	}
}
