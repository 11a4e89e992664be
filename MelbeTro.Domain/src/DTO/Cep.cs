/*
 * Declares the Cep type with no members, so an instance carries no data.
 */
namespace MelbeTro.Domain.DTO
{
    public class Cep
    {
    }
}
