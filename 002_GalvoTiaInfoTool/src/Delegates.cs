namespace GalvoTia.InfoTool
{
    /// <summary>
    /// A method with no arguments, such as a progress tick.
    /// </summary>
    internal delegate void VoidMethod();

    /// <summary>
    /// A method taking one string, such as the output file name or a failure reason.
    /// </summary>
    internal delegate void VoidMethodString(string str);

    /// <summary>
    /// A method reporting its outcome through a success and a failure callback.
    /// </summary>
    internal delegate void VoidMethodDelegateDelegate(VoidMethodString onCompleteSuccessfully, VoidMethodString onFailure);
}
