/*
 * Shows the routes a driver can download as checkable rows and turns the checked ones into the
 * comma-joined lists a download request needs. The adapter keeps the caller's list itself, not a
 * copy, so toggling a row changes the SelectDownloadRoute objects the caller passed in. Both
 * joined lists use the same filter in the same order, so the nth id pairs with the nth date.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace MobileScan.AndroidUI.Adapters
{
    /// <summary>
    /// A route offered for download; Selected when the driver checked it.
    /// </summary>
    public class SelectDownloadRoute
    {
        public SelectDownloadRoute(string routeId, string routeDate, bool selected)
        {
            RouteId = routeId;
            RouteDate = routeDate;
            Selected = selected;
        }

        public string RouteId { get; set; }
        public string RouteDate { get; set; }
        public bool Selected { get; set; }
    }

    /// <summary>
    /// The route picker's rows; the checked routes go into one download request, their ids and
    /// dates each joined by commas.
    /// </summary>
    public class RouteSelectAdapter : BaseAdapter<SelectDownloadRoute>
    {
        /// <summary>
        /// The caller's own list; the Selected flags of its objects are flipped in place.
        /// </summary>
        readonly List<SelectDownloadRoute> routes;
        readonly Activity context;

        public RouteSelectAdapter(Activity activity, List<SelectDownloadRoute> routeList)
        {
            context = activity;
            routes = routeList;
        }

        public override SelectDownloadRoute this[int position]
        {
            get { return routes[position]; }
        }

        public override int Count
        {
            get { return routes.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public void CheckItem(int position)
        {
            // Flips one row and redraws at once, so tapping a row twice restores it.
            routes[position].Selected = !routes[position].Selected;
            NotifyDataSetChanged();
        }

        public string SelectedRouteList()
        {
            // With A and C checked out of A, B and C this gives "A,C"; with nothing checked it
            // gives an empty string.
            return string.Join(",", routes.Where(route => route.Selected).Select(route => route.RouteId));
        }

        public string SelectedRouteDateList()
        {
            return string.Join(",", routes.Where(route => route.Selected).Select(route => route.RouteDate));
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var route = routes[position];
            var view = (CheckedTextView)(convertView ?? context.LayoutInflater.Inflate(Resource.Layout.SelectRow, null));
            view.Text = route.RouteId + " (" + route.RouteDate + ")";
            // Set on every bind because the row view may be recycled from another route.
            view.Checked = route.Selected;
            return view;
        }
    }
}
