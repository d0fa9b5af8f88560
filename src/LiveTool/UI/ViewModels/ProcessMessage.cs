namespace LiveTool.UI.ViewModels
{
    /// <summary>
    /// A message a page sends to the program: its name and the data (JSON text) it carries.
    /// </summary>
    public class ProcessMessage
    {
        public ProcessMessage(string name, string data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public string Data { get; }
    }
}
