/*
 * Stand-in for the window messaging and clipboard functions of Windows' user32.dll, for running
 * the library under Mono, whose own user32 mapping lacks them. Mapped by
 * Evberen.XO.Utility.dll.config. The windows here are Mono's Windows Forms windows, so each call
 * works through Mono's window layer (System.Windows.Forms.XplatUI and Hwnd) from inside the
 * process, by the embedding API that the mono binary exports. Every call comes from a managed
 * thread, so it works in that thread's application domain. SendMessage to a window of another
 * thread hands the call to that thread's message loop and waits for the window procedure's
 * answer, handling what is sent to the caller's own windows meanwhile, as Windows does.
 * SendMessage and PostMessage to HWND_BROADCAST go to every window in turn; a broadcast's
 * SendMessage answers 0.
 */
#include <stdint.h>
#include <string.h>
#include <strings.h>
#include <stdlib.h>
#include <pthread.h>
#include <unistd.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/debug-helpers.h>
#include <mono/metadata/image.h>
#include <mono/metadata/object.h>
#include <mono/metadata/reflection.h>
#include <mono/metadata/threads.h>

#define HWND_BROADCAST ((intptr_t)0xffff)
#define FIRST_REGISTERED_MESSAGE 0xC000

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static MonoClass *forms_class(const char *name)
{
    MonoImage *image = mono_image_loaded("System.Windows.Forms");
    return image ? mono_class_from_name(image, "System.Windows.Forms", name) : NULL;
}

/* Invokes a static method of a Windows Forms class; NULL when it is missing or throws. */
static MonoObject *invoke_static(const char *className, const char *method, int count, void **args, int *ok)
{
    MonoClass *klass = forms_class(className);
    MonoMethod *target = klass ? mono_class_get_method_from_name(klass, method, count) : NULL;
    MonoObject *exception = NULL, *result;
    *ok = 0;
    if (!target) return NULL;
    result = mono_runtime_invoke(target, NULL, args, &exception);
    *ok = exception == NULL;
    return exception ? NULL : result;
}

static MonoObject *invoke(MonoObject *target, const char *method, int count, void **args)
{
    MonoMethod *found = mono_class_get_method_from_name(mono_object_get_class(target), method, count);
    MonoObject *exception = NULL, *result;
    if (!found) return NULL;
    result = mono_runtime_invoke(found, target, args, &exception);
    return exception ? NULL : result;
}

/* The handles of all Windows Forms windows of the process, from the Hwnd.windows table. */
static intptr_t *all_windows(int *count)
{
    MonoClass *hwndClass = forms_class("Hwnd");
    MonoClassField *field;
    MonoObject *table = NULL, *values, *counted;
    MonoArray *array;
    intptr_t *handles;
    int index = 0, i, size;
    void *args[2];

    *count = 0;
    if (!hwndClass || !(field = mono_class_get_field_from_name(hwndClass, "windows"))) return NULL;
    mono_field_static_get_value(mono_class_vtable(mono_domain_get(), hwndClass), field, &table);
    if (!table || !(values = invoke(table, "get_Values", 0, NULL)) || !(counted = invoke(values, "get_Count", 0, NULL)))
        return NULL;
    size = *(int *)mono_object_unbox(counted);
    array = mono_array_new(mono_domain_get(), mono_get_object_class(), size);
    args[0] = array;
    args[1] = &index;
    invoke(values, "CopyTo", 2, args);
    handles = calloc(size ? size : 1, sizeof(intptr_t));
    for (i = 0; i < size; i++) {
        MonoObject *hwnd = *(MonoObject **)mono_array_addr_with_size(array, sizeof(MonoObject *), i);
        MonoObject *handle = hwnd ? invoke(hwnd, "get_Handle", 0, NULL) : NULL;
        intptr_t value = handle ? *(intptr_t *)mono_object_unbox(handle) : 0;
        int j, known = 0;
        /* The table holds each window under more than one key. */
        for (j = 0; j < *count; j++) known |= handles[j] == value;
        if (value && !known) handles[(*count)++] = value;
    }
    return handles;
}

intptr_t FindWindow(const char *className, const char *windowName)
{
    int count, i, ok;
    intptr_t found = 0;
    intptr_t *handles;

    (void)className;
    if (!windowName) return 0;
    handles = all_windows(&count);
    for (i = 0; i < count && !found; i++) {
        MonoString *text = NULL;
        void *args[2] = { &handles[i], &text };
        invoke_static("XplatUI", "GetText", 2, args, &ok);
        if (ok && text) {
            char *title = mono_string_to_utf8(text);
            if (strcmp(title, windowName) == 0) found = handles[i];
            mono_free(title);
        }
    }
    free(handles);
    return found;
}

intptr_t FindWindowA(const char *className, const char *windowName)
{
    return FindWindow(className, windowName);
}

static MonoObject *field_value(MonoObject *target, const char *name)
{
    MonoClassField *field = target ? mono_class_get_field_from_name(mono_object_get_class(target), name) : NULL;
    MonoObject *value = NULL;
    if (field) mono_field_get_value(target, field, &value);
    return value;
}

static void set_field(MonoObject *target, const char *name, void *value)
{
    mono_field_set_value(target, mono_class_get_field_from_name(mono_object_get_class(target), name), value);
}

static MonoObject *new_forms_object(const char *className)
{
    MonoObject *created = mono_object_new(mono_domain_get(), forms_class(className));
    mono_runtime_object_init(created);
    return created;
}

/*
 * Mono's window layer runs a call on the thread that owns the window when it gets an
 * AsyncMethodData: a delegate on the static NativeWindow.WndProc(IntPtr, Msg, IntPtr, IntPtr), its
 * arguments and an AsyncMethodResult that completes with the window procedure's answer. The caller
 * handles its own messages until then.
 */
static intptr_t send_to_owner(intptr_t hwnd, int message, intptr_t wParam, intptr_t lParam)
{
    MonoDomain *domain = mono_domain_get();
    MonoClass *nativeWindow = forms_class("NativeWindow");
    MonoMethodDesc *description = mono_method_desc_new("System.Delegate:CreateDelegate(System.Type,System.Reflection.MethodInfo)", 1);
    MonoMethod *createDelegate = mono_method_desc_search_in_class(description, mono_class_from_name(mono_get_corlib(), "System", "Delegate"));
    MonoObject *data = new_forms_object("AsyncMethodData"), *result = new_forms_object("AsyncMethodResult");
    MonoObject *method, *exception = NULL, *done, *answer;
    MonoArray *arguments = mono_array_new(domain, mono_get_object_class(), 4);
    void *createArgs[2], *sendArgs[1] = { data };
    int ok;

    mono_method_desc_free(description);
    createArgs[0] = mono_type_get_object(domain, mono_class_get_type(forms_class("XplatUIX11/WndProcDelegate")));
    createArgs[1] = mono_method_get_object(domain, mono_class_get_method_from_name(nativeWindow, "WndProc", 4), nativeWindow);
    method = mono_runtime_invoke(createDelegate, NULL, createArgs, &exception);
    if (exception) return 0;
    mono_array_setref(arguments, 0, mono_value_box(domain, mono_get_intptr_class(), &hwnd));
    mono_array_setref(arguments, 1, mono_value_box(domain, forms_class("Msg"), &message));
    mono_array_setref(arguments, 2, mono_value_box(domain, mono_get_intptr_class(), &wParam));
    mono_array_setref(arguments, 3, mono_value_box(domain, mono_get_intptr_class(), &lParam));
    set_field(data, "Handle", &hwnd);
    set_field(data, "Method", method);
    set_field(data, "Args", arguments);
    set_field(data, "Result", result);
    invoke_static("XplatUI", "SendAsyncMethod", 1, sendArgs, &ok);
    if (!ok) return 0;
    while ((done = invoke(result, "get_IsCompleted", 0, NULL)) && !*(MonoBoolean *)mono_object_unbox(done)) {
        invoke_static("Application", "DoEvents", 0, NULL, &ok);
        usleep(1000);
    }
    answer = invoke(result, "EndInvoke", 0, NULL);
    return answer ? *(intptr_t *)mono_object_unbox(answer) : 0;
}

intptr_t SendMessage(intptr_t hwnd, int message, intptr_t wParam, intptr_t lParam)
{
    int ok, count, i;
    void *args[4] = { &hwnd, &message, &wParam, &lParam };
    MonoObject *window, *owner, *result;
    intptr_t *handles;
    if (hwnd == HWND_BROADCAST) {
        handles = all_windows(&count);
        for (i = 0; i < count; i++) SendMessage(handles[i], message, wParam, lParam);
        free(handles);
        return 0;
    }
    window = invoke_static("Hwnd", "ObjectFromHandle", 1, args, &ok);
    owner = field_value(field_value(window, "queue"), "thread");
    if (owner && owner != (MonoObject *)mono_thread_current()) return send_to_owner(hwnd, message, wParam, lParam);
    result = invoke_static("XplatUI", "SendMessage", 4, args, &ok);
    return result ? *(intptr_t *)mono_object_unbox(result) : 0;
}

static int post(intptr_t hwnd, int message, intptr_t wParam, intptr_t lParam)
{
    int ok, posted = 0, count, i;
    intptr_t *handles;
    if (hwnd != HWND_BROADCAST) {
        void *args[4] = { &hwnd, &message, &wParam, &lParam };
        MonoObject *result = invoke_static("XplatUI", "PostMessage", 4, args, &ok);
        return result && *(MonoBoolean *)mono_object_unbox(result);
    }
    handles = all_windows(&count);
    for (i = 0; i < count; i++) posted |= post(handles[i], message, wParam, lParam);
    free(handles);
    return posted;
}

intptr_t PostMessage(intptr_t hwnd, intptr_t message, int wParam, intptr_t lParam)
{
    return post(hwnd, (int)message, wParam, lParam);
}

int PostMessageA(int hwnd, int message, int wParam, int lParam)
{
    return post(hwnd, message, wParam, lParam);
}

/* The same name, ignoring case, always gives the same id. */
intptr_t RegisterWindowMessage(const char *name)
{
    static char **names;
    static int count;
    int i;
    intptr_t id = 0;
    if (!name || !*name) return 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < count && !id; i++)
        if (strcasecmp(names[i], name) == 0) id = FIRST_REGISTERED_MESSAGE + i;
    if (!id && count < 0x3FFF) {
        names = realloc(names, (count + 1) * sizeof(char *));
        names[count] = strdup(name);
        id = FIRST_REGISTERED_MESSAGE + count++;
    }
    pthread_mutex_unlock(&lock);
    return id;
}

intptr_t RegisterWindowMessageA(const char *name)
{
    return RegisterWindowMessage(name);
}

int ChangeWindowMessageFilter(unsigned int message, unsigned int flag)
{
    (void)message;
    (void)flag;
    return 1;
}

static int clipboardOpen;
static pthread_t clipboardOwner;

int OpenClipboard(intptr_t hwnd)
{
    int opened = 0;
    (void)hwnd;
    pthread_mutex_lock(&lock);
    if (!clipboardOpen) {
        clipboardOpen = 1;
        clipboardOwner = pthread_self();
        opened = 1;
    }
    pthread_mutex_unlock(&lock);
    return opened;
}

static int opened_by_caller(void)
{
    int owner;
    pthread_mutex_lock(&lock);
    owner = clipboardOpen && pthread_equal(clipboardOwner, pthread_self());
    pthread_mutex_unlock(&lock);
    return owner;
}

int EmptyClipboard(void)
{
    int ok;
    if (!opened_by_caller()) return 0;
    invoke_static("Clipboard", "Clear", 0, NULL, &ok);
    return ok;
}

int CloseClipboard(void)
{
    if (!opened_by_caller()) return 0;
    pthread_mutex_lock(&lock);
    clipboardOpen = 0;
    pthread_mutex_unlock(&lock);
    return 1;
}
