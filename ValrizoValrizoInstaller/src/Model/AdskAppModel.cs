/*
 * Empty model class with only a parameterless constructor.
 */
namespace Valrizo.ValrizoInstaller.Model
{
    public class AdskAppModel{
        public AdskAppModel()
        {
        }
    }
}
