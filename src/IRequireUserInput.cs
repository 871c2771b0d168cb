public interface IRequireUserInput
{
    IUserInputProxy InputProxy { get; set; }
}
