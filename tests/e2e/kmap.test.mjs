import { test, after } from 'node:test';
import assert from 'node:assert/strict';
import { openPage, closeBrowser, mathText, truthOutputs, isHidden, BASE_URL } from './helpers.mjs';

after(closeBrowser);

async function kmapReady(page) {
    await page.waitForFunction(() => document.getElementById('kmapInput') && document.getElementById('kmapInput').kmap,
        null, { timeout: 60000 });
}

// Clicks the 1-based cell x, y of the input map the given number of times.
async function clickCell(page, x, y, times = 1) {
    const box = await page.locator('#kmapInput').boundingBox();
    for (let i = 0; i < times; i++) await page.mouse.click(box.x + 60 + (x - 0.5) * 50, box.y + 50 + (y - 0.5) * 50);
}

async function answer(page) {
    await page.waitForSelector('#kmapAlgebraAnswer[data-typeset]', { state: 'attached' });
    return (await mathText(page, '#kmapAlgebraAnswer'))[0];
}

test('cells with a don\'t care give the expression, the truth table, the groups and the gates', async () => {
    const page = await openPage('/kmap');
    await kmapReady(page);
    // Rows AB, columns CD: ones at AB=00 with CD=00 and 01, a don't care at AB=01, CD=00 and 01.
    await clickCell(page, 1, 1);
    await clickCell(page, 2, 1);
    await clickCell(page, 1, 2, 2);
    await clickCell(page, 2, 2, 2);

    assert.equal(await answer(page), 'A―C―');
    assert.equal(await truthOutputs(page), 'TTFFTTFFFFFFFFFF');
    assert.deepEqual(await page.$eval('#kmapOutput', c => c.kmap.rects.map(r => [r.x, r.y, r.w, r.h, r.eq])), [[1, 1, 2, 2, 'A̅C̅']]);
    assert.equal(await page.locator('#logicgateLocation .gate-not').count(), 2);

    // A third click empties a cell again.
    await clickCell(page, 1, 2);
    await clickCell(page, 2, 2);
    assert.equal(await answer(page), 'A―B―C―');
    assert.deepEqual(page.errors, []);
});

test('a shared link restores the variable count and the cells', async () => {
    const page = await openPage('/kmap');
    await kmapReady(page);
    await page.fill('#CharSetSize', '3');
    await page.dispatchEvent('#CharSetSize', 'change');
    await clickCell(page, 2, 1);
    await clickCell(page, 2, 4, 2);
    await page.click('#share-btn');
    const link = await page.inputValue('#share-link');
    assert.equal(link, BASE_URL + '/kmap?vars=3&cells=0100000x');

    const opened = await openPage(link.slice(BASE_URL.length));
    await kmapReady(opened);
    assert.equal(await opened.inputValue('#CharSetSize'), '3');
    assert.equal(await answer(opened), 'B―C');
    assert.deepEqual(await opened.$eval('#kmapInput', c => [c.kmap.cellValue(2, 1), c.kmap.cellValue(2, 4), c.kmap.cellValue(1, 1)]), ['O', 'X', '']);
});

test('changing the variable count clears the cells', async () => {
    const page = await openPage('/kmap');
    await kmapReady(page);
    await clickCell(page, 1, 1);
    assert.equal(await answer(page), 'A―B―C―D―');

    await page.fill('#CharSetSize', '2');
    await page.dispatchEvent('#CharSetSize', 'change');
    await page.waitForFunction(() => document.getElementById('kmapInput').kmap.rows === 2);
    assert.equal(await answer(page), '0');
    assert.equal(await truthOutputs(page), 'FFFF');
});

test('a K-map conversion route shows its own result first and the others behind the button', async () => {
    const page = await openPage('/kmap_to_truth_table');
    await kmapReady(page);
    assert.equal(await page.textContent('#title'), 'KMap To Truth Table');
    await clickCell(page, 4, 4);
    assert.equal(await truthOutputs(page), 'FFFFFFFFFFTFFFFF');
    assert.equal(await isHidden(page, '#kmapOutput'), true);

    await page.click('#allConvertBtn');
    assert.equal(await isHidden(page, '#kmapOutput'), false);
    assert.equal(await answer(page), 'AB―CD―');
});
