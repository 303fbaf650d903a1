/*
 * Records finger strokes into a SignaturePointHelper and renders the finished strokes into a
 * bitmap. Down and move events add points to the current stroke and an up event starts a new one,
 * while size changes go to the helper so the bitmap matches the view. The helper is either a new
 * empty one or supplied by the caller, and GetSignatureHelper hands out that same object, so
 * whoever saves it sees every stroke.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using MobileScan.Shared.Helpers;

namespace MobileScan.AndroidUI.CustomView
{
    /// <summary>
    /// A pad the customer signs on with a finger; each stroke is kept in a SignaturePointHelper.
    /// Given a stored helper, it shows that signature instead.
    /// </summary>
    public class SignatureView : View
    {
        private readonly SignaturePointHelper sigHelper;

        /// <summary>
        /// The constructor used when the view is inflated from a layout; the helper starts empty at
        /// zero size until OnSizeChanged runs.
        /// </summary>
        public SignatureView(Context context, IAttributeSet attrs) : this(context, attrs, new SignaturePointHelper(0, 0))
        {
        }

        public SignatureView(Context context, IAttributeSet attrs, SignaturePointHelper signaturePointHelper) : base(context)
        {
            sigHelper = signaturePointHelper;
        }

        public int SignatureHeight
        {
            get { return sigHelper.sigHeight; }
        }

        public int SignatureWidth
        {
            get { return sigHelper.sigWidth; }
        }

        public SignaturePointHelper GetSignatureHelper()
        {
            return sigHelper;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // The helper takes height first, then width.
            sigHelper.SetHeightWidth(h, w);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                    // Coordinates are truncated to whole pixels.
                    sigHelper.AddPoint((int)e.GetX(), (int)e.GetY());
                    break;
                case MotionEventActions.Up:
                    // Closing the stroke on lift keeps the next touch from being joined to it by a
                    // line.
                    sigHelper.NewLine();
                    break;
            }
            Invalidate();
            // Returning true claims the gesture, so the move and up events that follow still
            // arrive.
            return true;
        }

        /// <summary>
        /// The finished strokes drawn in black on a white bitmap of the signature's size.
        /// </summary>
        public Bitmap GetBitmap()
        {
            // CreateBitmap throws on a zero width or height, so this needs the view to have been
            // sized first.
            var bitmap = Bitmap.CreateBitmap(SignatureWidth, SignatureHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            canvas.DrawColor(Color.White);
            var paint = new Paint { Color = Color.Black, StrokeWidth = 3 };
            foreach (var line in sigHelper.Lines)
            {
                // Starting at 1 joins each point to the one before it, so a stroke of a single
                // point draws nothing.
                for (int i = 1; i < line.Count; i++)
                {
                    canvas.DrawLine(line[i - 1].X, line[i - 1].Y, line[i].X, line[i].Y, paint);
                }
            }
            return bitmap;
        }
    }
}
