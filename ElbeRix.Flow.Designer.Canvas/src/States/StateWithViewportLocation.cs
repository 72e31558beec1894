/*
 * Base state with a viewport location, which is (0, 0) until SetViewportLocation is called.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas.States
{
	public class StateWithViewportLocation : StateInformation
	{
		public StateWithViewportLocation(States state, ObjectCanvas canvas) : base(state, canvas)
		{
		}

		public void SetViewportLocation(PointF viewportLocation)
		{
			ViewportLocation = viewportLocation;
		}

		public PointF ViewportLocation { get; private set; }
	}
}
