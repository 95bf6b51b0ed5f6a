/* Stand-in for dxgi.dll, the Windows graphics device: a plain stub built into libdxgi.so beside
   TaldeNix.exe. CreateDXGIFactory hands out a factory whose vtable slot 7 (EnumAdapters) returns the
   machine file's adapters in file order and DXGI_ERROR_NOT_FOUND past the last; an adapter's slot 8
   (GetDesc) fills DXGI_ADAPTER_DESC; slot 2 (Release) frees the object; every other slot returns an
   error. The machine file is the one STUB_MACHINE names, else machine.ini beside this library: each
   "[dxgi adapter]" section is one adapter with Description, VendorId and DedicatedVideoMemory
   (bytes). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define E_NOTIMPL ((int32_t)0x80004001)
#define E_FAIL ((int32_t)0x80004005)
#define E_OUTOFMEMORY ((int32_t)0x8007000E)
#define DXGI_ERROR_NOT_FOUND ((int32_t)0x887A0002)
#define MAX_ADAPTERS 16

typedef struct {
    uint16_t Description[128];
    uint32_t VendorId, DeviceId, SubSysId, Revision;
    size_t DedicatedVideoMemory, DedicatedSystemMemory, SharedSystemMemory;
    uint32_t LuidLowPart;
    int32_t LuidHighPart;
} AdapterDesc;

typedef struct { void **vtable; AdapterDesc desc; } Adapter;
typedef struct { void **vtable; int count; AdapterDesc adapters[MAX_ADAPTERS]; } Factory;

static int32_t fail(void) { return E_NOTIMPL; }

static uint32_t release(void *self) { free(self); return 0; }

static int32_t get_desc(Adapter *self, AdapterDesc *desc) { *desc = self->desc; return 0; }

static void *adapter_vtable[10] = { fail, fail, release, fail, fail, fail, fail, fail, get_desc, fail };

static int32_t enum_adapters(Factory *self, uint32_t index, Adapter **adapter) {
    *adapter = NULL;
    if (index >= (uint32_t)self->count) return DXGI_ERROR_NOT_FOUND;
    Adapter *a = calloc(1, sizeof *a);
    if (!a) return E_OUTOFMEMORY;
    a->vtable = adapter_vtable;
    a->desc = self->adapters[index];
    *adapter = a;
    return 0;
}

static void *factory_vtable[12] = { fail, fail, release, fail, fail, fail, fail, enum_adapters, fail, fail, fail, fail };

static char *trim(char *s) {
    while (*s == ' ' || *s == '\t') s++;
    char *end = s + strlen(s);
    while (end > s && (end[-1] == ' ' || end[-1] == '\t' || end[-1] == '\r' || end[-1] == '\n')) *--end = 0;
    return s;
}

/* UTF-8 to the 128-character UTF-16 name; characters past the Basic Multilingual Plane become U+FFFD. */
static void utf16(uint16_t *out, const char *s) {
    int n = 0;
    while (*s && n < 127) {
        unsigned c = (unsigned char)*s++;
        if (c >= 0xF0) { c = 0xFFFD; while ((*s & 0xC0) == 0x80) s++; }
        else if (c >= 0xE0 && s[0] && s[1]) { c = (c & 0x0F) << 12 | (s[0] & 0x3F) << 6 | (s[1] & 0x3F); s += 2; }
        else if (c >= 0xC0 && s[0]) { c = (c & 0x1F) << 6 | (s[0] & 0x3F); s++; }
        out[n++] = (uint16_t)c;
    }
    out[n] = 0;
}

static FILE *open_machine(void) {
    const char *path = getenv("STUB_MACHINE");
    char beside[4096];
    Dl_info info;
    if (!path || !*path) {
        if (!dladdr((void *)open_machine, &info) || !info.dli_fname) return NULL;
        snprintf(beside, sizeof beside, "%s", info.dli_fname);
        char *slash = strrchr(beside, '/');
        char *name = slash ? slash + 1 : beside;
        snprintf(name, sizeof beside - (name - beside), "machine.ini");
        path = beside;
    }
    return fopen(path, "r");
}

static int read_adapters(Factory *f) {
    FILE *file = open_machine();
    char line[1024];
    AdapterDesc *current = NULL;
    if (!file) return 0;
    while (fgets(line, sizeof line, file)) {
        char *s = trim(line), *equals = strchr(s, '=');
        if (*s == '#' || !*s) continue;
        if (*s == '[') {
            current = strcmp(s, "[dxgi adapter]") == 0 && f->count < MAX_ADAPTERS ? &f->adapters[f->count++] : NULL;
            continue;
        }
        if (!current || !equals) continue;
        *equals = 0;
        char *name = trim(s), *value = trim(equals + 1);
        if (strcmp(name, "Description") == 0) utf16(current->Description, value);
        else if (strcmp(name, "VendorId") == 0) current->VendorId = (uint32_t)strtoul(value, NULL, 0);
        else if (strcmp(name, "DedicatedVideoMemory") == 0) current->DedicatedVideoMemory = (size_t)strtoull(value, NULL, 0);
    }
    fclose(file);
    return 1;
}

int32_t CreateDXGIFactory(const void *riid, void **factory) {
    Factory *f = calloc(1, sizeof *f);
    *factory = NULL;
    if (!f) return E_OUTOFMEMORY;
    if (!read_adapters(f)) { free(f); return E_FAIL; }
    f->vtable = factory_vtable;
    *factory = f;
    return 0;
}
