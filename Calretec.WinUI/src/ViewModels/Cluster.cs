/*
 * Groups picture records at one map location so they can be shown as a single marker. Count and
 * Url read the list passed to SetItems, so a list must be set first: a null list throws, and an
 * empty one makes Url fail. LabelVisibility hides the count label when a cluster holds one picture
 * or none.
 */
using MapControl;
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Calretec.BusinessLogic;
using uStorage.Data;
using Location = MapControl.Location;
using Pushpin = MapControl.Pushpin;

namespace Calretec.WinUI.ViewModels
{
    public class Cluster
    {
        private Location location;

        private List<PictureRecord> items;

        public Cluster()
        {
        }

        public Location Location { get => this.location; set => this.location = value; }

        internal List<PictureRecord> GetItems() => this.items;

        internal void SetItems(List<PictureRecord> value) => this.items = value;

        public int Count => this.GetItems().Count;

        /// <summary>
        /// The first record stands for the whole cluster.
        /// </summary>
        public string Url => GetItems()[0].Url();

        public Visibility LabelVisibility
        {
            get
            {
                if (Count <= 1)
                {
                    return Visibility.Collapsed;
                }
                
                return Visibility.Visible;
            }
        }
    }
}
