/*
 * Feeds exception codes to a list or dialog, showing each code's Description in a row from the
 * ExceptionCode layout, while callers read the chosen code back through the indexer at the clicked
 * position.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using MobileScan.Shared.Model;
using ExceptionCode = MobileScan.Shared.Model.ExceptionCode;

namespace MobileScan.AndroidUI.Adapters
{
    public class ExceptionCodeAdapter : BaseAdapter<ExceptionCode>
    {
        readonly List<ExceptionCode> exceptions;
        readonly Activity context;

        public override ExceptionCode this[int position]
        {
            get { return exceptions[position]; }
        }

        public ExceptionCodeAdapter(Activity activity, IEnumerable<ExceptionCode> exceptionCodeList)
        {
            // The source is copied once, so later changes to it are not shown.
            exceptions = exceptionCodeList.ToList();
            context = activity;
        }

        public override int Count
        {
            get { return exceptions.Count; }
        }

        public override long GetItemId(int position)
        {
            // Row ids are simply positions.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var exceptionCode = exceptions[position];
            // A recycled view is reused; the cast below needs the layout's root to be a TextView.
            var view = convertView
                ?? context.LayoutInflater.Inflate(Resource.Layout.ExceptionCode, null);

            ((TextView)view).Text = exceptionCode.Description;
            return view;
        }
    }
}
