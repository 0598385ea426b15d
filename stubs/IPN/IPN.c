/* Stand-in for IPN.dll, the update installer's native library: with no update server, each check is accepted and answered false once; no page is shown. */
#include <stdint.h>

typedef void (*CheckUpdateStatusCallback)(int32_t isUpdateAvailable, void *context);

/* The check is accepted, and its one answer goes to the callback before the call returns. */
static unsigned char Answer(CheckUpdateStatusCallback callback, void *context)
{
	callback(0, context);
	return 1;
}

unsigned char IPN_CheckUpdate(const uint16_t *product, const uint16_t *language, const uint16_t *tla,
	const uint16_t *version, CheckUpdateStatusCallback callback, void *context)
{
	return Answer(callback, context);
}

unsigned char IPN_FeatureEnabled(const uint16_t *url, CheckUpdateStatusCallback callback, void *context)
{
	return Answer(callback, context);
}

unsigned char IPN_CheckVersionUpdate(const uint16_t *product, const uint16_t *language, const uint16_t *tla,
	const uint16_t *buildNum, const uint16_t *version, CheckUpdateStatusCallback callback, void *context)
{
	return Answer(callback, context);
}

/* There is no update page to show. */
unsigned char IPN_ShowUpdatePage(const uint16_t *product, const uint16_t *language, const uint16_t *tla,
	const uint16_t *version)
{
	return 0;
}

unsigned char IPN_ShowVersionUpdatePage(const uint16_t *product, const uint16_t *language, const uint16_t *tla,
	const uint16_t *buildNum, const uint16_t *version)
{
	return 0;
}
