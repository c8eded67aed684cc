/*
 * Holds one app entry with store ids, text and image data, and derives an emptiness check and an
 * image key from the two store ids.
 */
using System.ComponentModel;
using ELNORO.RalnoRo.Classes;

namespace ELNORO.RalnoRo.Models {
    public class App : Interfaces.IImage, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public string ImageUrl { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PlayStoreId { get; set; }
        public string AppStoreId { get; set; }
        public byte[] Image { get; set; }

        /// <summary>
        /// True only when both store ids are null or empty; for example, an empty AppStoreId with a
        /// null PlayStoreId gives true.
        /// </summary>
        public bool IsEmpty {
            get {
                return (string.IsNullOrEmpty(AppStoreId) &&
                        string.IsNullOrEmpty(PlayStoreId));
            }
        }

        public string ImageId {
            get {
                // Null ids count as empty, so apps with the same pair of ids get the same key.
                return Helper.Base64Encode($"AppImage{AppStoreId ?? string.Empty}{PlayStoreId ?? string.Empty}");
            }
        }
    }
}
