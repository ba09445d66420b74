/*
 * Ordered list of control ids awaiting rendering, merged so that each newer request ends up last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Mustang.Controls.Remote
{
    internal sealed class RenderRequest : IEnumerable<Guid>
    {
        private List<Guid> controlIds;


        public RenderRequest(Guid controlId)
        {
            this.controlIds = new List<Guid>();
            this.controlIds.Add(controlId);
        }
        /// <summary>
        /// Keeps the given list as is; Accumulate always passes a freshly built one.
        /// </summary>
        private RenderRequest(List<Guid> controlIds)
        {
            this.controlIds = controlIds;
        }


        /// <summary>
        /// Drops old ids that the new request repeats (Except also drops duplicates inside the old
        /// list), then appends the new ids. For example, old [A, B, C] with new [B, D] gives [A, C,
        /// B, D].
        /// </summary>
        public static RenderRequest Accumulate(RenderRequest oldRequest, RenderRequest newRequest)
        {
            return new RenderRequest(oldRequest.Except(newRequest).Concat(newRequest).ToList());
        }

        #region IEnumerable<Guid> Members

        public IEnumerator<Guid> GetEnumerator()
        {
            return this.controlIds.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
