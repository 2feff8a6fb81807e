/* Stand-in for the game's code: the streaming routine that registers a file, the per-thread TLS context, and one call site of the routine for each edition. */
#include <stdio.h>
#include <string.h>

static __thread void *context;
static char main_context;
static char files[64][256];
static unsigned count;

__attribute__((visibility("hidden"))) unsigned *register_file(unsigned *index, const char *file, int quitOnBadVersion,
    const char *relativePath, int quitIfMissing, int overlayIfExists)
{
    FILE *f;
    if (context == &main_context && count < 64 && (f = fopen(file, "rb"))) {
        fclose(f);
        strncpy(files[count], file, 255);
        *index = count++;
    }
    return index;
}

static void *get_tls_context(void) { return context; }
static void set_tls_context(void *ptr) { context = ptr; }

void init_main_thread(void **get, void **set, void **main)
{
    *get = (void *)get_tls_context;
    *set = (void *)set_tls_context;
    *main = context = &main_context;
}

const char *registered_file(unsigned index) { return index < count ? files[index] : NULL; }

extern unsigned char call_sites[], call_sites_end[];

unsigned char *game_code(int *size)
{
    *size = call_sites_end - call_sites;
    return call_sites;
}

__asm__(".data\n.globl call_sites\n.globl call_sites_end\ncall_sites:\n"
    ".byte 0xE8\n.long register_file - . - 4\n.byte 0x8B, 0x08, 0x89, 0x4F, 0, 0x89, 0x0D\n"
    ".byte 0xE8\n.long register_file - . - 4\n.byte 0x8B, 0x44, 0x24, 0, 0x89, 0x46, 0, 0x89, 0x05\n"
    "call_sites_end:\n.text\n");
