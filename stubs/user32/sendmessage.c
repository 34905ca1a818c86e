/*
 * Stand-in for user32's SendMessage under Mono, for the rich-edit character format calls of
 * AdvRichTextBox (EM_GETCHARFORMAT, EM_SETCHARFORMAT). Mono's own user32 placeholder changes
 * nothing, so this hands each call on to the C# half, Stubs.User32.RichEdit.SendMessage in
 * Calc.exe, which answers it on Mono's own RichTextBox. The Mono runtime that loads this library
 * exports the embedding calls declared here, so it needs no link flags.
 * Calc.exe.config maps "user32" to this library.
 */
#include <stdio.h>

extern void *mono_image_loaded(const char *name);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_object_unbox(void *obj);

int SendMessage(void *hWnd, int msg, int wParam, void *lParam)
{
	static void *method;
	void *args[4];
	void *exc = NULL;
	void *result;

	if (method == NULL)
	{
		void *image = mono_image_loaded("Calc");
		void *klass = image != NULL ? mono_class_from_name(image, "Stubs.User32", "RichEdit") : NULL;
		method = klass != NULL ? mono_class_get_method_from_name(klass, "SendMessage", 4) : NULL;
		if (method == NULL)
		{
			fprintf(stderr, "SendMessage: Stubs.User32.RichEdit is not in Calc\n");
			return 0;
		}
	}
	args[0] = &hWnd;
	args[1] = &msg;
	args[2] = &wParam;
	args[3] = &lParam;
	result = mono_runtime_invoke(method, NULL, args, &exc);
	if (exc != NULL)
	{
		fprintf(stderr, "SendMessage(%p, %d, %d): the stand-in threw\n", hWnd, msg, wParam);
		return 0;
	}
	return *(int *) mono_object_unbox(result);
}
