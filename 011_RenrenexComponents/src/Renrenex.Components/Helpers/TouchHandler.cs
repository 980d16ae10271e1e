/*
 * Turns pointer, touch and wheel events into a pan offset and zoom factor for an image shown in a
 * viewport. Touched is the single entry point: it finds or creates a record for the event's
 * pointer id, then, by event type, tracks presses (up to two), pans with one pressed pointer,
 * pinch-zooms with two, or zooms about the cursor on a wheel turn. Pan and zoom live in
 * CenterPoint and Zoom, linked by image = (screen − CenterPoint) / Zoom. Wheel, button and pinch
 * zooms move CenterPoint so the point under the cursor or fingers stays put. OnPan, which a
 * subscriber can claim through Handled, and OnZoom report changes. ZoomIn and ZoomOut read
 * ViewportSize and ZoomFit also reads ImageSize, so those should be set before they are called.
 */
using Renrenex.Shared;

using System.Numerics;

namespace Renrenex.Components.Helpers
{
    public class TouchHandler : IDisposable
    {
        /// <summary>
        /// Pointers currently pressed, in press order. Pressed adds one only while fewer than two
        /// are held, so the list holds at most two. Its entries are the same objects that Touched
        /// updates before its switch.
        /// </summary>
        private readonly List<TrackedPointer> m_TracedPointers = [];
        /// <summary>
        /// Screen-space offset of the image origin; a screen point s maps to image point (s −
        /// m_CenterPoint) / m_Zoom, and panning shifts this value.
        /// </summary>
        private Vector2 m_CenterPoint = new(0.0f, 0.0f);
        /// <summary>
        /// Last anchor in screen space: either the single pressed pointer's position or the
        /// two-pointer point from Between. Each pan or pinch step moves the image by how far the
        /// anchor moved since the previous step.
        /// </summary>
        private Vector2 m_CurrentPoint = new();
        /// <summary>
        /// Screen distance between the two pressed pointers at the last pinch step; the ratio of a
        /// new distance to this one gives the zoom factor.
        /// </summary>
        private double m_CurrentDistance = 0.0;
        private Vector2 m_ImageSize = new();
        private Vector2 m_ViewportSize = new();
        /// <summary>
        /// Last hover position, already converted to image coordinates.
        /// </summary>
        private Vector2 m_PointerPosition = new();
        /// <summary>
        /// The default bounds allow zoom from 0.06 to 4; the Zoom setter, SetScale and the pinch
        /// step clamp to them, while ZoomFit does not.
        /// </summary>
        private float m_Zoom = 1.0f;
        private float m_ZoomMax = 4.0f;
        private float m_ZoomMin = 0.06f;

        /// <summary>
        /// When false, wheel and drag input no longer pan or zoom, and moves only update
        /// PointerPosition; ZoomIn, ZoomOut and ZoomFit still work.
        /// </summary>
        public bool AllowUserManipulation { get; set; } = true;

        public Vector2 PointerPosition
        {
            get
            {
                return m_PointerPosition;
            }
            set { m_PointerPosition = value; }
        }

        public Vector2 CenterPoint
        {
            get
            {
                return m_CenterPoint;
            }
            set { m_CenterPoint = value; }
        }

        public Vector2 ImageSize
        {
            get
            {
                return m_ImageSize;
            }
            set { m_ImageSize = value; }
        }

        public Vector2 ViewportSize
        {
            get
            {
                return m_ViewportSize;
            }
            set { m_ViewportSize = value; }
        }

        public float Zoom
        {
            get
            {
                return m_Zoom;
            }
            set
            {
                // Out-of-range values are clamped, so 5 becomes 4 with the defaults; setting Zoom
                // neither raises OnZoom nor moves CenterPoint.
                if (m_Zoom.Equals(value) == false)
                {
                    if (value > this.ZoomMax)
                    {
                        m_Zoom = this.ZoomMax;
                    }
                    else if (value < this.ZoomMin)
                    {
                        m_Zoom = this.ZoomMin;
                    }
                    else
                    {
                        m_Zoom = value;
                    }
                }
            }
        }

        /// <summary>
        /// Changing either bound does not re-clamp the current Zoom; the new limit takes effect at
        /// the next zoom change.
        /// </summary>
        public float ZoomMax
        {
            get
            {
                return m_ZoomMax;
            }
            set
            {
                if (m_ZoomMax.Equals(value) == false)
                {
                    m_ZoomMax = value;
                }
            }
        }

        public float ZoomMin
        {
            get
            {
                return m_ZoomMin;
            }
            set
            {
                if (m_ZoomMin.Equals(value) == false)
                {
                    m_ZoomMin = value;
                }
            }
        }

        /// <summary>
        /// Raised for each move while exactly one pointer is pressed; a subscriber that sets
        /// Handled stops the built-in pan for that move.
        /// </summary>
        public event PointHandler OnPan;

        /// <summary>
        /// Raised with the new factor after wheel, button, pinch and fit zooms.
        /// </summary>
        public event ScaleChangedHandler OnZoom;

        /// <summary>
        /// A pointer counts as down only after its Pressed event and stops being tracked on
        /// Released, so callers must send those around its moves.
        /// </summary>
        public void Touched(TouchActionEventArgs args)
        {
            Vector2 l_CurrentPoint = new(args.Location.X, args.Location.Y);
            TrackedPointer l_ExistingPoint = m_TracedPointers.FirstOrDefault(
                fun => fun.Id.Equals(args.Id));

            // The event's position in image coordinates, so that travel is measured independently
            // of the current zoom.
            Vector2 l_CurrentPointReal = (l_CurrentPoint - m_CenterPoint) / m_Zoom;

            // A pointer that is not yet tracked gets a fresh record that joins the list only on
            // Pressed, so hover moves use a throwaway record and gather no travel.
            if (l_ExistingPoint == null)
            {
                l_ExistingPoint = new TrackedPointer
                {
                    Id = args.Id,
                    Position = l_CurrentPoint,
                    PositionReal = l_CurrentPointReal
                };
            }
            else
            {
                // Travel accumulates in image units. Because the record is shared, updating it
                // here also updates the list entry that the pinch code reads below.
                l_ExistingPoint.MovedDistance += VectorExtentions.DistanceTo(l_ExistingPoint.PositionReal, l_CurrentPointReal);
                l_ExistingPoint.Position = l_CurrentPoint;
                l_ExistingPoint.PositionReal = l_CurrentPointReal;
            }

            // Entered, Exited and Cancelled have no case, so for them only the record's position
            // bookkeeping above takes effect.
            switch (args.Type)
            {
                // Zooms about the cursor: a delta of 120 gives percentage 2, which SetScale turns
                // into a 10% change of the current zoom.
                case TouchActionType.Wheel:
                    {
                        int l_WheelDelta = args.WheelDelta;
                        if (AllowUserManipulation)
                            SetScale(2 * (l_WheelDelta / 120.0), l_CurrentPoint);
                        break;
                    }

                case TouchActionType.Moved:
                    {
                        List<TrackedPointer> l_DownPointers =
                            (from fun in m_TracedPointers where fun.IsPointerDown select fun).ToList();
                        // With nothing pressed, or with manipulation off, a move only refreshes
                        // the hover position.
                        if ((l_DownPointers.Count == 0) || (AllowUserManipulation == false))
                        {
                            this.PointerPosition = (l_CurrentPoint - m_CenterPoint) / m_Zoom;
                            break;
                        }
                        else
                        {
                            if (l_DownPointers.Count == 1)
                            {
                                // TotalTravel converts the image-space travel back to screen scale
                                // using the current zoom.
                                PointerHandlerArgs l_Arg = new()
                                {
                                    Location = l_CurrentPoint,
                                    IsPointerPresssed = true,
                                    Index = 1,
                                    TotalTravel = l_ExistingPoint.MovedDistance * this.Zoom
                                };

                                this.OnPan?.Invoke(l_Arg);

                                // Adds the anchor's movement to the offset, then stores the new
                                // anchor so the next move is measured from this one.
                                if (!l_Arg.Handled)
                                {
                                    m_CenterPoint += (l_CurrentPoint - m_CurrentPoint);

                                    m_CurrentPoint = l_DownPointers[0].Position = l_CurrentPoint;
                                }
                            }
                            else
                            {
                                if (l_DownPointers.Count >= 2)
                                {
                                    // While the second pointer has moved within the last 250 ms,
                                    // events from the other pointer are skipped, so the pinch is
                                    // recomputed mainly as the second pointer moves.
                                    if ((l_ExistingPoint.Id != l_DownPointers[1].Id) &&
                                        (DateTime.UtcNow.Subtract(l_DownPointers[1].LastUpdate).TotalMilliseconds <= 250))
                                        break;

                                    double l_Distance = Math.Abs(l_DownPointers[0].Position.DistanceTo(l_DownPointers[1].Position));

                                    // An unchanged spread means no zoom change, so the step is
                                    // skipped and the anchor is not advanced.
                                    if ((m_CurrentDistance - l_Distance) == 0.0)
                                        break;

                                    Vector2 l_Midpoint = l_DownPointers[0].Position.Between(
                                        l_DownPointers[1].Position);

                                    Vector2 l_CurrentPositionPoint = l_Midpoint - m_CenterPoint;

                                    // Zoom scales with the change in spread: at zoom 1, a spread
                                    // going from 100 to 150 gives 1.5, which is then clamped to
                                    // the bounds.
                                    float l_Scale = (float)(m_Zoom * l_Distance / m_CurrentDistance);

                                    if (l_Scale > this.ZoomMax)
                                    {
                                        l_Scale = this.ZoomMax;
                                    }
                                    else
                                    {
                                        if (l_Scale < this.ZoomMin)
                                            l_Scale = this.ZoomMin;
                                    }

                                    float l_Scale2 = m_Zoom;

                                    Vector2 l_Offset1 = l_CurrentPositionPoint / l_Scale;
                                    Vector2 l_Offset2 = l_CurrentPositionPoint / l_Scale2;
                                    // This is the same correction as in SetScale: with p the
                                    // anchor relative to the offset, adding (p/new − p/old)·new =
                                    // p − p·new/old keeps the image point under the anchor fixed.
                                    Vector2 l_Positioning = (l_Offset1 - l_Offset2) * l_Scale;

                                    m_CenterPoint += l_Positioning;

                                    // Then the anchor's own movement since the last step is added,
                                    // so moving both fingers together pans while zooming.
                                    m_CenterPoint += l_Midpoint - m_CurrentPoint;

                                    // Written to the field directly because l_Scale is already
                                    // clamped.
                                    m_Zoom = l_Scale;

                                    m_CurrentPoint = l_Midpoint;
                                    m_CurrentDistance = l_Distance;

                                    this.OnZoom?.Invoke(m_Zoom);
                                }
                            }
                        }
                        break;
                    }
                case TouchActionType.Pressed:
                    {
                        // A third simultaneous press is ignored and never tracked.
                        if (m_TracedPointers.Count < 2)
                        {
                            if (m_TracedPointers.Count == 1)
                            {
                                // With one pointer already down, the anchor becomes the point from
                                // Between the two, and their distance becomes the starting spread
                                // for the pinch ratio.
                                m_CurrentPoint = l_CurrentPoint.Between(
                                    m_TracedPointers[0].Position);

                                m_CurrentDistance = l_CurrentPoint.DistanceTo(
                                    m_TracedPointers[0].Position);

                                var l_Arg = new PointerHandlerArgs
                                {
                                    Location = l_CurrentPoint
                                    ,
                                    IsPointerPresssed = true
                                    ,
                                    Index = 2
                                };
                            }
                            else
                            {
                                // On the first press the anchor is the press point, so the first
                                // move pans by its offset from it.
                                m_CurrentPoint = l_CurrentPoint;

                                var l_Arg = new PointerHandlerArgs
                                {
                                    Location = l_CurrentPoint
                                    ,
                                    IsPointerPresssed = true
                                    ,
                                    Index = 1
                                };
                            }
                            m_TracedPointers.Add(l_ExistingPoint);
                            l_ExistingPoint.IsPointerDown = true;
                        }
                        break;
                    }
                case TouchActionType.Released:
                    {
                        // Going from two pointers to one moves the anchor to the remaining
                        // pointer, so the next single-pointer pan continues from there without a
                        // jump.
                        if (m_TracedPointers.Count == 2)
                        {
                            var l_Arg = new PointerHandlerArgs
                            {
                                Location = l_CurrentPoint
                                ,
                                IsPointerPresssed = true
                                ,
                                Index = 2
                            };

                            var l_Other = m_TracedPointers.FirstOrDefault(
                                fun => fun.Equals(l_ExistingPoint) == false);

                            if (l_Other != null)
                                m_CurrentPoint = l_Other.Position;
                        }
                        else
                        if (m_TracedPointers.Count == 1)
                        {
                            var l_Arg = new PointerHandlerArgs
                            {
                                Location = l_CurrentPoint
                                ,
                                IsPointerPresssed = true
                                ,
                                Index = 1
                                ,
                                TotalTravel = l_ExistingPoint.MovedDistance * this.Zoom
                            };
                        }
                        // Removing a pointer that is not tracked leaves the list unchanged.
                        m_TracedPointers.Remove(l_ExistingPoint);
                        break;
                    }
            }
        }

        /// <summary>
        /// Clears tracking and returns the pan to the origin, but keeps the current Zoom and its
        /// bounds.
        /// </summary>
        public void Reset()
        {
            m_TracedPointers.Clear();
            m_CurrentPoint = new();
            m_CurrentDistance = 0.0;
            m_CenterPoint = new(0.0f, 0.0f);
            m_PointerPosition = new();
        }

        /// <summary>
        /// Zooms in by 20% about the viewport centre. ZoomOut shrinks by 20% of the then-current
        /// value, so 1 becomes 1.2 and then 0.96 rather than returning to 1.
        /// </summary>
        public void ZoomIn()
        {
            SetScale(4, this.ViewportSize * 0.5f);
        }

        public void ZoomOut()
        {
            SetScale(-4, this.ViewportSize * 0.5f);
        }

        /// <summary>
        /// Chooses the largest zoom at which the whole image fits with about a 5% margin: a
        /// viewport of 800×600 and an image of 1000×500 give min(0.762, 1.143) = 0.762. The value
        /// goes straight into m_Zoom, so ZoomMin and ZoomMax do not limit it, and the image origin
        /// is placed at the screen origin.
        /// </summary>
        public void ZoomFit()
        {
            m_Zoom = Math.Min((m_ViewportSize.X / (m_ImageSize.X * 1.05f)), (m_ViewportSize.Y / (m_ImageSize.Y * 1.05f)));

            m_CenterPoint = new Vector2(0, 0);

            this.OnZoom?.Invoke(m_Zoom);
        }

        /// <summary>
        /// Drops all tracked pointers without touching pan, zoom or the anchor.
        /// </summary>
        public void ClearPointers()
        {
            m_TracedPointers.Clear();
        }

        /// <summary>
        /// Changes zoom by percentage × 5% of the current zoom, rounded to four places and clamped,
        /// and keeps the image point under location in place.
        /// </summary>
        private void SetScale(double percentage, Vector2 location)
        {
            Vector2 l_PositionPoint = location - m_CenterPoint;
            float l_Scale1 = m_Zoom;

            float l_NewZomm = m_Zoom + (float)Math.Round(m_Zoom * (percentage * 0.05), 4);

            if (l_NewZomm > this.ZoomMax)
            {
                l_NewZomm = this.ZoomMax;
            }
            else
            {
                if (l_NewZomm < this.ZoomMin)
                    l_NewZomm = this.ZoomMin;
            }

            float l_Scale2 = l_NewZomm;

            Vector2 l_Offset1 = l_PositionPoint / l_Scale2;
            Vector2 l_Offset2 = l_PositionPoint / l_Scale1;
            Vector2 l_Positioning = (l_Offset1 - l_Offset2) * l_Scale2;

            // For example, going from zoom 1 to 1.1 with location 100 px right of the offset
            // shifts the offset by (100/1.1 − 100)·1.1 = −10, so the point under the cursor stays
            // at image x = 100.
            m_CenterPoint += l_Positioning;
            this.Zoom = l_NewZomm;

            this.OnZoom?.Invoke(this.Zoom);
        }

        private enum PointerAction
        {
            MouseWheel,
            Released,
            Pressed,
            Moved,
            Exited,
            Entered,
            CaptureLost,
            Canceled,
        }

        public enum PointerKey
        {
            None,
            Left,
            Right,
            Middle
        }

        public enum TouchActionType
        {
            Entered,
            Pressed,
            Moved,
            Released,
            Exited,
            Cancelled,
            Wheel
        }

        public delegate void PointHandler(PointerHandlerArgs args);

        public delegate void ScaleChangedHandler(float scale);

        /// <summary>
        /// Touched reads Location as the screen position and uses WheelDelta only for Wheel events.
        /// </summary>
        public class TouchActionEventArgs(long id, TouchActionType type,
                                                 Vector2 location, int wheelDelta, bool isInContact) : EventArgs
        {
            public long Id { get; private set; } = id;

            public TouchActionType Type { get; private set; } = type;

            public Vector2 Location { get; private set; } = location;

            public int WheelDelta { get; private set; } = wheelDelta;

            public bool IsInContact { get; private set; } = isInContact;
        }

        private class TrackedPointer
        {
            private Vector2 m_Position = new();
            public long Id { get; set; }
            /// <summary>
            /// LastUpdate changes only when the position actually changes, which the 250 ms pinch
            /// check relies on.
            /// </summary>
            public Vector2 Position
            {
                get
                {
                    return m_Position;
                }
                set
                {
                    if (m_Position != value)
                    {
                        m_Position = value;
                        LastUpdate = DateTime.UtcNow;
                    }
                }
            }

            /// <summary>
            /// Image-space position, used to add each move's distance to MovedDistance.
            /// </summary>
            public Vector2 PositionReal { get; set; } = new();

            public bool IsPointerDown { get; set; } = false;

            public double MovedDistance { get; set; } = 0;

            public DateTime LastUpdate { get; set; }
        }

        public class PointerHandlerArgs
        {
            public Vector2 Location { get; set; }

            public bool IsPointerPresssed { get; set; }

            /// <summary>
            /// Set by an OnPan subscriber to take over the pan; Index is 1 for a single-pointer
            /// pan.
            /// </summary>
            public bool Handled { get; set; }

            public int Index { get; set; }

            public double TotalTravel { get; set; } = 0.0;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
