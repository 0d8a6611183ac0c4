/* Stand-in for the iOS keyboard plugin behind TextView's [DllImport("__Internal")] functions.
   Built into __Internal.so, the file .NET on Linux loads for that name; there is no native keyboard here. */
static int cursorIndex;

void _setCursorIndex(int index) { cursorIndex = index; }
int _getCursorIndex(void) { return cursorIndex; }
void _dismissKeyboard(void) { }
