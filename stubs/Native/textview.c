/* Stand-in for the iOS keyboard plugin behind TextView's [DllImport("__Internal")] functions.
   Built into __Internal.so, the file .NET on Linux loads for that name; there is no native keyboard here. */
void _dismissKeyboard(void) { }
