/*
 * Copies the data linked to one source row into a new plan by passing each kind of data to its own
 * ParentPaste call. Every call uses Copy mode, the source row's model.UUID, the target plan's UUID
 * and ID from the shared context, and the same _newGuid. All ten methods share Context._TaskResult
 * as a failure flag. Each method runs only while the flag is true and clears it when its call
 * returns false, so after the first failure every later paste that uses the same context is
 * skipped. Nothing here sets the flag back to true, and if it starts false, none of these calls
 * run.
 */
using Editor.Domain.EditorDB;
using Editor.Domain.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BGroup
    {
        private sealed partial class CopyBatchRow
        {
            /// <summary>
            /// Context._TaskResult is tested first, so the &amp;&amp; short-circuits and
            /// BIdea.ParentPaste is never called once an earlier paste has failed.
            /// </summary>
            internal void PasteIdea()
            {
                if (Context._TaskResult && !BIdea.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    // Only a failure is written back. A successful call leaves the flag unchanged,
                    // so a later success cannot hide an earlier failure.
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way as PasteIdea but through BPhone. It passes the same model.UUID
            /// and _newGuid, so all kinds copied for this row share one new identifier.
            /// </summary>
            internal void PastePhone()
            {
                if (Context._TaskResult && !BPhone.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way for BWindows. Skipping happens here, not inside the callee, so a
            /// failure in any earlier paste stops this one.
            /// </summary>
            internal void PasteWindows()
            {
                if (Context._TaskResult && !BWindows.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way for BGuides. It also takes the 0L trailing argument that every
            /// paste in this class passes.
            /// </summary>
            internal void PasteGuides()
            {
                if (Context._TaskResult && !BGuides.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way for BLists and stores its result in the shared flag.
            /// </summary>
            internal void PasteLists()
            {
                if (Context._TaskResult && !BLists.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way for BLinks. The target plan comes from Context.Context, not from
            /// this row.
            /// </summary>
            internal void PasteLinks()
            {
                if (Context._TaskResult && !BLinks.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way for BPCShortSublinks.
            /// </summary>
            internal void PastePcShortSublinks()
            {
                if (Context._TaskResult && !BPCShortSublinks.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way for BMobileShortSublinks.
            /// </summary>
            internal void PasteMobileShortSublinks()
            {
                if (Context._TaskResult && !BMobileShortSublinks.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way for BShortGuides.
            /// </summary>
            internal void PasteShortGuides()
            {
                if (Context._TaskResult && !BShortGuides.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Works the same way for BSublink. Like every other paste here, it returns nothing, so
            /// callers learn the outcome only by reading Context._TaskResult.
            /// </summary>
            internal void PasteSublink()
            {
                if (Context._TaskResult && !BSublink.ParentPaste(Context.Context.aComm, Context.Context.aConn, Context.Context.aKey, Context.Context.aGridAgent, Context.Context.aTreeStatus, CopyCutPasteType.Copy, model.UUID, Context.Context.aNewPlanUUID, Context.Context.aNewPlanID, _newGuid, 0L))
                {
                    Context._TaskResult = false;
                }
            }
        }
    }
}
