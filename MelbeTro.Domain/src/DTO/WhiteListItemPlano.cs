/*
 * Pairs a controller name with an action name, both strings.
 */
namespace MelbeTro.Domain.DTO
{
    public class WhiteListItemPlano
    {
        public string controller{ get; set; }
        public string action { get; set; }
    }
}
