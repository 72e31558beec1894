/*
 * Shared state and defaults for context-menu entries: the view to call back and the target node.
 * By default an entry has no synchronous Action and is run through DelegatedAction.
 */
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.ViewModels;

public abstract class StripMenuItemBase
{
    protected IServerContentView _serverContentView;
    protected IdentifiableTreeNode _node;
    protected List<IToolStripMenuItem> _subItems;
    public virtual bool HasAction => false;
    public virtual bool HasDelegatedAction => true;

    protected StripMenuItemBase(IServerContentView serverContentView, IdentifiableTreeNode node)
    {
        _serverContentView = serverContentView;
        _node = node;
    }

    public virtual IEnumerable<IToolStripMenuItem> SubItems => _subItems;

    public virtual void Action()
    {
    }

    public virtual Task DelegatedAction()
    {
        // Returns null, not a completed Task, for entries that keep HasDelegatedAction true
        // without overriding this.
        return null;
    }

}
