namespace ElbeRix.Flow.Designer.Canvas
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Keeps track of documents and allows the user to undo and redo revisions.
    /// </summary>
    public class RevisionManager
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="RevisionManager"/> class using the specified revision monitor. 
        /// </summary>
        /// <param name="monitor">The monitor that records changes to monitored objects.</param>
        /// <param name="objectOwner">The domain object that owns the canvas that we want to manage revisions for.</param>
        public RevisionManager(Monitor monitor, IMonitoredObjectOwner objectOwner)
        {
            this.Monitor = monitor;
            this.UndoStack = new Stack<Revision>();
            this.RedoStack = new Stack<Revision>();
            this._objectOwner = objectOwner; 
        }

        /// <summary>
        /// Removes all undo and redo revisions.
        /// </summary>
        public void ClearUndo()
        {
            this.UndoStack.Clear();
            this.RedoStack.Clear();
        }

        /// <summary>
        /// Starts a new undo and redo revision this the specified text.
        /// </summary>
        /// <param name="text">The string that informs the user what the revision is about.</param>
        public void StartRevision(string text)
        {
            this.StartRevision(text, null);
        }

        /// <summary>
        /// Starts a new undo and redo revision this the specified text.
        /// </summary>
        /// <param name="text">The string that informs the user what the revision is about.</param>
        /// <param name="revisionIdentifier">An object that can subsequently be used to identify this revision.</param>
        public void StartRevision(string text, object revisionIdentifier)
        {
            // Only the outermost StartRevision clears the monitor, so changes made inside nested
            // revisions accumulate into one revision.
            if (this.IsActive == false)
            {
                this.Monitor.Reset();
            }

            this.RevisionEventLog(text);

            // Every call, nested or not, overwrites the before-state, text and identifier, so the
            // pushed revision carries the values of the most recent StartRevision.
            this._initialViewState = this._objectOwner.GetViewState();      
            // Each StartRevision must be matched by one FinishRevision; for example, two starts
            // need two finishes before a revision is pushed.
            this._revisionDepth++;
            this._currentRevisionText = text;
            this._currentRevisionIdentifier = revisionIdentifier;
        }

        /// <summary>
        /// Gets a value indicating whether a revision is currently being recorded.
        /// </summary>
        /// <value><c>true</c> if a revision is being recorded; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            get { return _revisionDepth > 0; }
        }
        
        /// <summary>
        /// Finishes recording the current revision and adds it the the undo stack in the case that changes are detected.
        /// </summary>
        /// <param name="allowUndo">A value that indicates whether the revision created should be available to undo (defaults to true).</param>
        public void FinishRevision(bool allowUndo = true)
        {
            if (this.IsActive == false)
            {
                throw new InvalidOperationException("No revision to finish.");
            }

            // The depth is decremented before the check, so an inner FinishRevision only unwinds
            // one level and records nothing.
            this._revisionDepth--;

            // A revision is recorded only when the outermost level finishes.
            if (this.IsActive == false)
            {
                // When nothing changed, or undo is not allowed, the revision is discarded and the
                // redo history is kept.
                if (this.Monitor.HasRecordedChanges && allowUndo)
                {
                    this.UndoStack.Push(new Revision(
                        this.Monitor.ChangedProperties,
                        this.Monitor.CreatedObjects,
                        this.Monitor.DeletedObjects,
                        this._currentRevisionText,
                        this._currentRevisionIdentifier,
                        this._initialViewState,
                        this._objectOwner.GetViewState()));
                    // A new change invalidates any undone revisions, so redo is no longer possible
                    // after a fresh edit.
                    this.RedoStack.Clear();
                }
                
                // The monitor is reset even when no revision was pushed, so discarded changes
                // never leak into the next revision.
                this.Monitor.Reset();    
            }  
        }

        /// <summary>
        /// Makes the last revision undone.
        /// </summary>
        public void UndoLastRevision()
        {
            // Stack.Pop throws InvalidOperationException on an empty stack; callers should check
            // CanUndo first.
            var revision = this.UndoStack.Pop();
            revision.Undo(this._objectOwner);
            this.RedoStack.Push(revision);
            // The view is restored after the changes are reverted, so it shows the state from
            // before the revision started.
            this._objectOwner.SetViewState(revision.ViewStateBefore);
            this.RevisionEventLog("Undid " + revision.Text);
        }
    
        /// <summary>
        /// Re-applies the changes that were undone by the last call to UndoLastRevision.
        /// </summary>
        public void RedoLastRevision()
        {
            // Stack.Pop throws InvalidOperationException on an empty stack; callers should check
            // CanRedo first.
            Revision revision = this.RedoStack.Pop();
            revision.Do(this._objectOwner);
            this.UndoStack.Push(revision);
            // Redo restores the view captured when the revision finished, not the one from when it
            // started.
            this._objectOwner.SetViewState(revision.ViewStateAfter);
            this.RevisionEventLog("Redid " + revision.Text);
        }

        /// <summary>
        /// Gets the text associated with the last revision.
        /// </summary>
        public string LastUndoRevisionText
        {
            get
            {
                // Returns null rather than throwing when there is nothing to undo.
                return this.CanUndo ? this.UndoStack.Peek().Text : null;
            }
        }

        /// <summary>
        /// Gets the text associated with the last revision undone.
        /// </summary>
        public string LastRedoRevisionText
        {
            get
            {
                return this.CanRedo ? this.RedoStack.Peek().Text : null;
            }
        }

        /// <summary>
        /// Gets the identifier associated with the last revision.
        /// </summary>
        public object LastUndoRevisionIdentifier
        {
            get
            {
                return this.CanUndo ? this.UndoStack.Peek().Identifier : null;
            }
        }

        /// <summary>
        /// Gets a value whether a the are undo revisions available.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                // An empty undo stack disables undo; this guards the Peek calls above.
                return this.UndoStack.Any();
            }
        }

        /// <summary>
        /// Gets a value whether a the are redo revisions available.
        /// </summary>
        public bool CanRedo
        {
            get
            {
                return this.RedoStack.Any();
            }
        }

        /// <summary>
        /// Gets the history of changes that have been applied based this revision manager.
        /// </summary>
        public string GetEventLog
        {
            get { return this.log; }
        }

        /// <summary>
        /// Sets the history of changes that have been applied based this revision manager.
        /// </summary>
        /// <param name="text">The log text.</param>
        public void RevisionEventLog(string text)
        {
            // Only the latest message is kept; each call replaces the previous text.
            this.log = text;
            this.RevisionEventLogChanged(this.log, new EventArgs());
        }

        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        public event EventHandler RevisionEventLogChanged = delegate { };

        /// <summary>
        /// Gets or sets a list of Revision objects that can be undone.
        /// </summary>
        private Stack<Revision> UndoStack { get; set; }

        /// <summary>
        /// Gets or sets a list of Revision objects that can be redone.
        /// </summary>
        private Stack<Revision> RedoStack { get; set; }

        /// <summary>
        /// Gets or sets the monitor that records any changes to monitored objects within the document.
        /// </summary>
        private Monitor Monitor { get; set; }

        /// <summary>
        /// Stores the revision event log text.
        /// </summary> 
        private string log;

        /// <summary>
        /// The domain object that owns the canvas that we are managing revisions for.
        /// </summary>
        private readonly IMonitoredObjectOwner _objectOwner; 

        /// <summary>
        /// Stores a string associated with a new revision as it is being recorded.
        /// </summary>
        private string _currentRevisionText;

        /// <summary>
        /// Stores a reference associated with a new revision as it is being recorded.
        /// </summary>
        private object _currentRevisionIdentifier;

        /// <summary>
        /// Stores the view state from before a revision is made.
        /// </summary>
        private object _initialViewState;

        /// <summary>
        /// Stores the depth of the current revision (it is incremented with each StartRevision).
        /// </summary>
        private int _revisionDepth;
    }
}
