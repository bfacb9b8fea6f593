/*
 * Listener contracts for clicks on a skin item and on a random item in the skin chooser.
 */
namespace Skins
{
    public interface IOnSkinChooserItemClickListener
    {
        void OnSkinChooserItemClicked(SkinChooserItem skinChooserItem);
    }

    public interface IOnRandomChooserItemClickListener
    {
        void OnRandomChooserItemClicked(RandomChooserItem randomChooserItem);
    }
}
