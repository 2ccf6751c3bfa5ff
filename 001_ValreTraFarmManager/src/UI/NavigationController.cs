/*
 * Keeps a stack of screens with one active at a time. ShowView makes itself the screen's parent
 * and activates it, while ClearViews and PopToScreen close screens from the newest one downward.
 */
using Caliburn.Micro;
using System.Linq;
using System.Threading.Tasks;

namespace ValreTra.FarmManager.UI
{
    public class NavigationController : Conductor<IScreen>.Collection.OneActive
    {
        public async Task ShowView(IScreen screen)
        {
            if(screen is IChild child)
            {
                // Setting Parent lets a ViewModelBase's CloseAsync find this controller and
                // deactivate itself through it.
                child.Parent = this;
            }
            await ActivateItemAsync(screen);
        }

        public async Task ClearViews(bool leaveLastView)
        {
            if(Items.Count == 0)
            {
                return;
            }

            for(int i= Items.Count - 1; i >= 0; i--)
            {
                // Index 0 is the oldest screen: with items [A, B, C] and leaveLastView true, C and
                // B are closed and A is left to become active.
                if (i == 0 && leaveLastView)
                {
                    break;
                }

                var item = Items[i];
                if (item is IView view)
                {
                    await view.CloseAsync();
                }
                else
                {
                    await this.DeactivateItemAsync(item, true);
                }
            }

            ActiveItem = Items.FirstOrDefault();
        }

        public async Task PopToScreen(IScreen screen)
        { 
            if(Items.Count == 0 || screen == null)
            {
                return;
            }

            for(int i = Items.Count - 1; i >= 0; i--)
            {
                var item = Items[i];
                if (item == screen)
                {
                    break;
                }
                if(item is IView view)
                {
                    await view.CloseAsync();
                }
                else
                {
                    await this.DeactivateItemAsync(item, true);
                }
            }

            // If screen is not among Items, the loop closes every item before screen is made
            // active.
            ActiveItem = screen;
        }
    }
}
