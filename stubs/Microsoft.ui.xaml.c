/* Stand-in for WinUI 3's native Microsoft.ui.xaml.dll, which does not exist off Windows.
   Program.Main calls only XamlCheckProcessRequirements; on this host there is no Windows App
   SDK runtime to check, so it returns at once. */
void XamlCheckProcessRequirements(void)
{
}
